/*
 * Checks that the common settings section stores its changes, and that the license service reports
 * trial, expired or refused states from the install date and license file it is given. xUnit
 * builds a new class instance for each test, so each test has its own TestApp and in-memory
 * database.
 */
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.License;
using MightyViewer.Log;
using MightyViewer.Persistence;
using MightyViewer.ViewModels.Settings;
using Xunit;

namespace MightyViewer.Tests;

public class SettingsAndLicenseTests
{
    private readonly TestApp _app = new();

    private LicenseService CreateLicenseService(DateTime installDate)
    {
        // The version entry is written before the service is built, because the tests expect the
        // license state to follow this install date.
        new SingleEntryRepository<VersionData>(_app.Db).UpdateData(new VersionData { Version = "1.0.0", InstallDate = installDate });
        return new LicenseService(new SingleEntryRepository<VersionData>(_app.Db),
            new SingleEntryRepository<LicenseString>(_app.Db), _app.Logs);
    }

    [Fact]
    public void CommonSettingsAreStored()
    {
        var common = new CommonSettingsSectionViewModel(CreateLicenseService(DateTime.Now), _app.Settings, null, null, null)
        {
            NightMode = true,
            UpdatesCheckAuto = false
        };
        // DiagnosticMode is set through reflection; each check reads the store back with a new
        // repository.
        var diagnosticMode = typeof(CommonSettingsSectionViewModel).GetProperty(nameof(common.DiagnosticMode));
        diagnosticMode.SetValue(common, true);
        common.DiagnosticModeLevel = (DiagnosticModeLevel)1;

        var stored = new SingleEntryRepository<AppSettings>(_app.Db).GetData();
        Assert.Equal((true, false, true), (stored.IsNightModeEnabled, stored.UpdatingData.IsAutoCheckEnabled, stored.IsDiagnosticModeEnabled));

        // Turning diagnostic mode off is expected to put the stored level back to Normal, whatever
        // level was chosen before.
        diagnosticMode.SetValue(common, false);

        stored = new SingleEntryRepository<AppSettings>(_app.Db).GetData();
        Assert.False(stored.IsDiagnosticModeEnabled);
        Assert.Equal(DiagnosticModeLevel.Normal, stored.DiagnosticModeLevel);
    }

    [Fact]
    public void NewInstallIsInTrialFor30Days()
    {
        var service = CreateLicenseService(DateTime.Now);
        var section = new LicenseKeySectionViewModel(service, null, new VersionsInfoProvider());

        Assert.True(service.LicenseInfo.IsInTrial);
        Assert.False(service.LicenseInfo.IsRestricted);
        // Installing today gives a trial end of today plus 30 days; comparing only the date keeps
        // the time of day out of the check.
        Assert.Equal(DateTime.Today.AddDays(30), service.LicenseInfo.TrialPeriodEnd.Date);
        Assert.Contains("Trial License", section.CurrentLicenseDescription);
        Assert.Contains("ends in 30 days", section.CurrentLicenseDescription);
    }

    [Fact]
    public void PastTheTrialTheLicenseIsRestricted()
    {
        // 31 days ago is one day past the 30-day trial.
        var service = CreateLicenseService(DateTime.Now.AddDays(-31));
        var section = new LicenseKeySectionViewModel(service, null, new VersionsInfoProvider());

        Assert.False(service.LicenseInfo.IsInTrial);
        Assert.True(service.LicenseInfo.IsRestricted);
        Assert.Contains("trial period has expired", section.CurrentLicenseDescription);
    }

    [Fact]
    public void LicenseFileIsRefusedWithTheInvalidKeyResult()
    {
        var service = CreateLicenseService(DateTime.Now);
        var changes = 0;
        service.LicenseChanged += _ => changes++;
        var path = Path.GetTempFileName();
        File.WriteAllText(path, "{\"Email\":\"a@b.example\",\"Id\":7}");

        var result = service.ProcessLicenseFile(path);
        // The temporary file is deleted before the asserts, so a failing assert leaves no file
        // behind.
        File.Delete(path);

        Assert.False(result.Success);
        Assert.Equal("The license key is invalid", result.Error);
        Assert.False(service.LicenseInfo.IsLicensed);
        // A refused file must leave no license stored and raise no LicenseChanged event.
        Assert.Null(new SingleEntryRepository<LicenseString>(_app.Db).GetData().License);
        Assert.Equal(0, changes);
    }
}
