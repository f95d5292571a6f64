/*
 * Supplies one shared command that does nothing and can never execute, leaving bound controls
 * disabled.
 */
using System.Windows.Input;
using Prism.Commands;

namespace MightyViewer.MVVM
{
    public static class MvvmHelper
    {
        #region StubCommand
        public static readonly ICommand StubCommand = new DelegateCommand(()=>{}, ()=>false);
        #endregion
    }
}
