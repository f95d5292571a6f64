/*
 * Works out the licence state from the stored licence text and the install date, and applies new
 * licence files. The state is built once in the constructor and rebuilt only after a file is
 * accepted. A refused file leaves both the stored licence and LicenseInfo unchanged. Subscribers
 * to LicenseChanged receive the new state after it has been stored.
 */
using System.IO;
using System.Text.Json;
using LicenseVerification;
using MightyViewer.Data;
using MightyViewer.Log;
using MightyViewer.Persistence;

namespace MightyViewer.License
{
    public interface ILicenseService
    {
        LicenseInfo LicenseInfo { get; }

        event Action<LicenseInfo> LicenseChanged;

        LicenseApplyingResult ProcessLicenseFile(string path);
    }

    /// <summary>
    /// The trial runs 30 days from the install date; a stored licence counts only when the
    /// licence verifier accepts it.
    /// </summary>
    internal class LicenseService : ILicenseService
    {
        public const int TrialDays = 30;
        private readonly ISingleEntryRepository<VersionData> _versionRepository;
        private readonly ISingleEntryRepository<LicenseString> _licenseRepository;
        private readonly IAppLogger _localLogger;

        public LicenseService(ISingleEntryRepository<VersionData> versionRepository,
            ISingleEntryRepository<LicenseString> licenseRepository, ILoggerFactory loggerFactory)
        {
            _versionRepository = versionRepository;
            _licenseRepository = licenseRepository;
            _localLogger = loggerFactory.GetLogger(nameof(LicenseService));
            LicenseInfo = CreateLicenseInfo();
        }

        public LicenseInfo LicenseInfo { get; private set; }

        public event Action<LicenseInfo> LicenseChanged;

        public LicenseApplyingResult ProcessLicenseFile(string path)
        {
            // The file text is trimmed before it is verified, and the trimmed text is what gets
            // stored, so surrounding whitespace or a trailing newline does not matter.
            var licenseText = File.ReadAllText(path).Trim();
            if (!LicenseVerifier.Verify(licenseText))
            {
                _localLogger.Info($"The license file {path} is refused");
                return LicenseApplyingResult.ErrorResult("The license key is invalid");
            }

            // Stored first, because CreateLicenseInfo reads the licence from the repository and
            // must see the new text.
            _licenseRepository.UpdateData(new LicenseString(licenseText));
            LicenseInfo = CreateLicenseInfo();
            LicenseChanged?.Invoke(LicenseInfo);
            return LicenseApplyingResult.SuccessResult(LicenseInfo.Data);
        }

        private LicenseInfo CreateLicenseInfo()
        {
            var licenseText = _licenseRepository.GetData().License;
            // The stored text is verified again on every build. If it passes, it is parsed as JSON
            // into LicenseData; otherwise the program counts as unlicensed.
            var data = licenseText != null && LicenseVerifier.Verify(licenseText)
                ? JsonSerializer.Deserialize<LicenseData>(licenseText)
                : null;
            // With no stored install date, the trial ends 30 days from now, so the trial looks
            // active. For example, if the install date is day 0, the trial ends on day 30, and
            // IsInTrial stays true until then unless a licence is present.
            var trialPeriodEnd = (_versionRepository.GetData().InstallDate ?? DateTime.Now).AddDays(TrialDays);
            var isLicensed = data != null;
            var isInTrial = !isLicensed && DateTime.Now < trialPeriodEnd;
            return new LicenseInfo
            {
                IsLicensed = isLicensed,
                IsInTrial = isInTrial,
                IsRestricted = !isLicensed && !isInTrial,
                TrialPeriodEnd = trialPeriodEnd,
                Data = data
            };
        }
    }
}
