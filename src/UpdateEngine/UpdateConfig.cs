using System;
using System.Configuration;
using System.IO;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    /// <summary>
    /// The settings of App.config, and the user's values, which live in the registry.
    /// </summary>
    public class UpdateConfig : RegistryUtils, IUpdateConfig
    {
        public string ServerUrl { get; set; } = ConfigurationManager.AppSettings["UpdateServerUrl"];

        public string CachePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELRAVIK", "UpdateCache");
    }
}
