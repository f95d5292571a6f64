namespace MightyViewer.Data
{
    public class VersionData
    {
        /// <summary>
        /// The program version whose migration ran last.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Set once, on the first run; the trial period counts from it.
        /// </summary>
        public DateTime? InstallDate { get; set; }
    }
}
