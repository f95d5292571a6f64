/*
 * Wraps a license string, settable by constructor or object initializer.
 */
namespace MightyViewer.Persistence;

class LicenseString
{
    public LicenseString() { }

    public LicenseString(string license) => License = license;

    public string License { get; init; }
}
