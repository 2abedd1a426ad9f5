/*
 * Holds the version text that plugin startup logs and VersionString report.
 */
namespace WelriZa
{
    class VersionInfo
    {
        public const string VersionInfoString = "99.99.12221 "; //major.minor.build
    }
}
