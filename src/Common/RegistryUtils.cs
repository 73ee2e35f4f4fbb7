/*
 * Reads and writes named values under a fixed per-user key, and reads values under a fixed machine
 * policy key that this class never writes.
 */
using Microsoft.Win32;

namespace TELRAVIK.UpdateWizard.Common
{
    public class RegistryUtils : IRegistryUtils
    {
        public const string UserKey = @"HKEY_CURRENT_USER\Software\TELRAVIK\UpdateService";
        public const string PolicyKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\TELRAVIK\UpdateService";

        public object GetUserValue(string name)
        {
            // Registry.GetValue gives null when the key is absent, so callers treat null as not
            // set.
            return Registry.GetValue(UserKey, name, null);
        }

        public void SetUserValue(string name, object value)
        {
            // Registry.SetValue creates the key when it is missing.
            Registry.SetValue(UserKey, name, value);
        }

        public object GetPolicyValue(string name)
        {
            return Registry.GetValue(PolicyKey, name, null);
        }
    }
}
