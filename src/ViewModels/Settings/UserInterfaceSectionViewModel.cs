/*
 * Describes the User Interface settings side section: its title, icon resource key and flags, with
 * IsHide set to true.
 */
using GlavSoft.UI.WPF.MVVM;

namespace MightyViewer.ViewModels.Settings
{
	public class UserInterfaceSectionViewModel : ISideSectionViewModel
	{
		#region ISideSectionViewModel Implementation
		public string Title => "User Interface";
		public string DisplayedTitle => Title;
		public string IconResourceKey => "UserInterfaceSectionIcon";

		public bool IsTall => false;

		public bool IsHide => true;

		#endregion
	}
}
