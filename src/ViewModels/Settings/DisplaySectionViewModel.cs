using GlavSoft.UI.WPF.MVVM;

namespace MightyViewer.ViewModels.Settings
{
	/// <summary>
	/// Placeholder Display section; IsHide is true so it is not shown.
	/// </summary>
	public class DisplaySectionViewModel : ISideSectionViewModel
	{
		#region ISideSectionViewModel Implementation
		public string Title => "Display";
		public string DisplayedTitle => Title;
		public string IconResourceKey => "DisplaySectionIcon";

		public bool IsTall => false;

		public bool IsHide => true;

		#endregion
	}
}
