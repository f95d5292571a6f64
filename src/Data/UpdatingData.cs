namespace MightyViewer.Data
{
    public class UpdatingData
    {
        public bool IsAutoCheckEnabled { get; set; } = true;

        /// <summary>
        /// The address of the update manifest, a JSON object with Version and Name.
        /// </summary>
        public string UpdatesUrl { get; set; } = "https://product-site.example/update/manifest.json";
    }
}
