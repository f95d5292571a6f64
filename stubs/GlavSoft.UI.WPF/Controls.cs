// Stand-in for the vendor's WPF UI library (not served here): its interfaces, controls and helpers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GlavSoft.RemoteCoreSDK.Viewer.WPF;

namespace GlavSoft.UI.WPF.MVVM
{
    public interface ISideSectionViewModel
    {
        string Title { get; }
        string DisplayedTitle { get; }
        string IconResourceKey { get; }
        bool IsTall { get; }
        bool IsHide { get; }
    }
}

namespace GlavSoft.UI.WPF.Data
{
    public interface IOrderedItem<TGroup>
    {
        int Order { get; set; }
        TGroup Group { get; set; }
    }
}

namespace GlavSoft.UI.WPF.Controls
{
    public class ShellBase : Window { }

    public class RemoteScreen : RemoteDesktopControl { }

    public class TitledTextBox : TextBox
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title),
            typeof(string), typeof(TitledTextBox), new PropertyMetadata(null));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }
}

namespace GlavSoft.UI.WPF.Extensions
{
    public static class VisualHelper
    {
        /// <summary>Depth-first search below parent for a T named name (any T when name is empty); null when none.</summary>
        public static T FindChild<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (var i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && (string.IsNullOrEmpty(name) || (child as FrameworkElement)?.Name == name)) return match;
                if (FindChild<T>(child, name) is { } found) return found;
            }
            return null;
        }
    }
}
