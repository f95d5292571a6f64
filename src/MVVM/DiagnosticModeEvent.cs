/*
 * A Prism publish/subscribe event carrying a bool, exposed through an interface whose Subscribe
 * forwards to the base Subscribe.
 */
using Prism.Events;
using System;

namespace MightyViewer.MVVM
{
    public class DiagnosticModeEvent : PubSubEvent<bool>, IDiagnosticModeEvent
    {
        SubscriptionToken IDiagnosticModeEvent.Subscribe(Action<bool> action) => Subscribe(action);
    }

    public interface IDiagnosticModeEvent
    {
        SubscriptionToken Subscribe(Action<bool> action);

        void Publish(bool payload);
    }
}
