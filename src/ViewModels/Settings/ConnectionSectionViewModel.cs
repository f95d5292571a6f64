/*
 * Describes the Connection settings side section: its title, icon resource key and flags, with
 * IsHide set to true.
 */
using GlavSoft.UI.WPF.MVVM;

namespace MightyViewer.ViewModels.Settings
{
	public class ConnectionSectionViewModel : ISideSectionViewModel
	{
		#region ISideSectionViewModel Implementation
		public string Title => "Connection";
		public string DisplayedTitle => Title;
		public string IconResourceKey => "ConnectionSectionIcon";

		public bool IsTall => false;

		public bool IsHide => true;

		#endregion
	}
}
