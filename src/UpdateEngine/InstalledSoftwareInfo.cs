/*
 * Builds the installed-product map from values under a machine registry key; each value name is a
 * product, and its string data is a version.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class InstalledSoftwareInfo : IInstalledSoftwareInfo
    {
        private const string ProductsKey = @"SOFTWARE\TELRAVIK\Products";

        public InstalledSoftwareInfo(IReport report)
        {
        }

        public Dictionary<string, Version> GetInstalledProducts()
        {
            // Case-insensitive keys let catalog product names match whatever casing the registry
            // holds.
            Dictionary<string, Version> products = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey))
            {
                // A missing key yields an empty map rather than an exception.
                foreach (string name in key == null ? new string[0] : key.GetValueNames())
                {
                    Version version;
                    // Data that is not a string, or not parseable as a Version, is skipped:
                    // '1.2.3' passes, while 'latest' does not.
                    if (Version.TryParse(key.GetValue(name) as string, out version))
                        products[name] = version;
                }
            }
            return products;
        }
    }
}
