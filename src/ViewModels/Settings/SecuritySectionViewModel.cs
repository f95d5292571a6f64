/*
 * Describes the Security settings side section: its title, icon resource key and flags, with
 * IsHide set to true.
 */
using GlavSoft.UI.WPF.MVVM;

namespace MightyViewer.ViewModels.Settings
{
	public class SecuritySectionViewModel : ISideSectionViewModel
	{
		#region ISideSectionViewModel Implementation
		public string Title => "Security";
		public string DisplayedTitle => Title;
		public string IconResourceKey => "SecuritySectionIcon";

		public bool IsTall => false;

		public bool IsHide => true;

		#endregion
	}
}
