/*
 * Settings object kept as the single entry of its own collection. The night-mode flag, the
 * diagnostic-mode flag and the level raise change notifications through SetProperty. UpdatingData
 * is a plain property that holds the update-check options.
 */
using MightyViewer.Log;
using Prism.Mvvm;

namespace MightyViewer.Data
{
    /// <summary>
    /// User settings kept as one entry of the database.
    /// </summary>
    public class AppSettings : BindableBase
    {
        private bool _isNightModeEnabled;
        /// <summary>
        /// AppLogger reads this flag through the settings repository on every trace call, to decide
        /// whether the trace line is written.
        /// </summary>
        private bool _isDiagnosticModeEnabled;
        private DiagnosticModeLevel _diagnosticModeLevel;

        public bool IsNightModeEnabled
        {
            get => _isNightModeEnabled;
            set => SetProperty(ref _isNightModeEnabled, value);
        }

        public bool IsDiagnosticModeEnabled
        {
            get => _isDiagnosticModeEnabled;
            set => SetProperty(ref _isDiagnosticModeEnabled, value);
        }

        public DiagnosticModeLevel DiagnosticModeLevel
        {
            get => _diagnosticModeLevel;
            set => SetProperty(ref _diagnosticModeLevel, value);
        }

        public UpdatingData UpdatingData { get; set; } = new();
    }
}
