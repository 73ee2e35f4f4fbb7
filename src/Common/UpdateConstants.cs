/*
 * Shared values: the assembly version, fixed log file paths in the temp folder, a settable locale
 * string, and lookups for the log path and the install folder.
 */
using System.IO;
using System.Reflection;

namespace TELRAVIK.UpdateWizard.Common
{
    public static class UpdateConstants
    {
        /// <summary>
        /// Mutable, and null until some code assigns it.
        /// </summary>
        public static string CurrentLocaleString;
        public static readonly string UpdateServiceVersionLong = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public static readonly string CrashLogFileName = Path.Combine(Path.GetTempPath(), "UpdateServiceCrash.log");
        public static readonly string ReportFileName = Path.Combine(Path.GetTempPath(), "UpdateServiceReport.log");

        public static string GetLogFile(IRegistryUtils regUtils)
        {
            // Null when the value is missing or is not a string.
            return regUtils.GetUserValue("LogFile") as string;
        }

        public static string GetUpdateServicePath()
        {
            // Location is the loaded assembly file, so this yields the folder that holds the
            // executable.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
