/*
 * Levels of diagnostic mode; only Normal is defined.
 */
namespace MightyViewer.Log
{
    public enum DiagnosticModeLevel
    {
        Normal
    }
}
