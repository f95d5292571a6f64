/*
 * Reads the program version from the assembly's informational version attribute and splits off the
 * part after '+' as the commit.
 */
using System.Reflection;

namespace MightyViewer.Data.State
{
    public interface IVersionsInfoProvider
    {
        AppVersionsInfo GetVersionsInfo();
    }

    public record VersionInfo(string RawVersion, string VersionCompact, string Commit)
    {
        /// <summary>
        /// Splits an informational version such as "1.2.3+abcdef" into "1.2.3" and "abcdef".
        /// </summary>
        public static VersionInfo Parse(string rawVersion)
        {
            // Splitting with a limit of 2 keeps any later '+' inside the commit part. A null
            // version becomes an empty string, which gives an empty compact version and an empty
            // commit while RawVersion stays null.
            var parts = (rawVersion ?? string.Empty).Split('+', 2);
            return new VersionInfo(rawVersion, parts[0], parts.Length > 1 ? parts[1] : string.Empty);
        }
    }

    public record AppVersionsInfo(VersionInfo Current);

    public class VersionsInfoProvider : IVersionsInfoProvider
    {
        public AppVersionsInfo GetVersionsInfo()
        {
            var raw = typeof(VersionsInfoProvider).Assembly
                .GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            return new AppVersionsInfo(VersionInfo.Parse(raw));
        }
    }
}
