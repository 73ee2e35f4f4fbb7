/*
 * Static checks of the running system: OS version thresholds, administrator membership, whether a
 * process with a given name is running, and two machine registry policies. Each call reads the
 * live state again, and nothing is cached.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using Microsoft.Win32;

namespace TELRAVIK.UpdateWizard.Common
{
    public static class OSUtils
    {
        private const string InstallerProcessName = "NIInstaller";

        public static bool IsServer2003R2()
        {
            // True for NT version 5.2 or above but below 6.0.
            return IsWindows(new Version(5, 2)) && Environment.OSVersion.Version < new Version(6, 0);
        }

        public static bool IsWin8OrLater()
        {
            return IsWindows(new Version(6, 2));
        }

        public static bool IsElevated()
        {
            // Checks the current token for the built-in Administrators role; a filtered,
            // non-elevated token does not report that role.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool IsInstallerRunning()
        {
            // Any process with this name counts, whatever its session or owner.
            return Process.GetProcessesByName(InstallerProcessName).Length > 0;
        }

        // With this policy on, MD5 may not be used, and downloads are verified with it.
        public static bool IsFipsPolicyEnabled()
        {
            // Registry.GetValue returns null when the key is missing, and the boxed int 1 only
            // equals a DWORD of 1, so a missing or string value reads as off.
            return 1.Equals(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", "Enabled", null));
        }

        public static bool IsUacDisabled()
        {
            // Only an explicit DWORD of 0 counts as disabled; a missing value reads as enabled.
            return 0.Equals(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", null));
        }

        private static bool IsWindows(Version atLeast)
        {
            // Rules out non-NT platforms before comparing versions, so a 6.3 system passes a 6.2
            // threshold.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= atLeast;
        }
    }
}
