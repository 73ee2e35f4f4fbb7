/*
 * Registry access inherited from RegistryUtils, plus the server address from the application
 * configuration and a cache folder under local application data.
 */
using System;
using System.Configuration;
using System.IO;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateConfig : RegistryUtils, IUpdateConfig
    {
        public string ServerUrl { get; set; } = ConfigurationManager.AppSettings["UpdateServerUrl"];

        public string CachePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELRAVIK", "UpdateCache");
    }
}
