/*
 * Plain data holder for a license's owner email, order time, product, numeric id and license type.
 */
namespace MightyViewer.License
{
    public class LicenseData
    {
        public string Email { get; set; }
        public System.DateTime OrderPlacedTime { get; set; }
        public ProductType ProductId { get; set; }
        public int Id { get; set; }

        public LicenseType Type { get; set; }
    }
}
