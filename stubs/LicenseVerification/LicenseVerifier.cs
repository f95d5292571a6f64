// Stand-in for the vendor's licence-key check (not served here): it cannot be had, so this refuses every key.
namespace LicenseVerification
{
    public static class LicenseVerifier
    {
        public static bool Verify(string licenseText) => false;
    }
}
