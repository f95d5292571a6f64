namespace MightyViewer.License
{
    public class LicenseInfo
    {
        public bool IsLicensed { get; init; }
        public bool IsInTrial { get; init; }

        /// <summary>
        /// True once the trial is over without a licence.
        /// </summary>
        public bool IsRestricted { get; init; }
        public DateTime TrialPeriodEnd { get; init; }
        public LicenseData Data { get; init; }
    }

    public enum ProductType
    {
        Perpetual,
        AnnualSubscription
    }

    public enum LicenseType
    {
        Standard
    }
}
