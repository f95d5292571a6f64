namespace MightyViewer.Data.State
{
    /// <summary>
    /// What the desktops screen keeps between runs.
    /// </summary>
    public class ApplicationState
    {
        public int Scale { get; set; } = 320;

        public bool GroupsDisplay { get; set; } = true;
    }
}
