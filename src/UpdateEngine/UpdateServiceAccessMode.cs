/*
 * Combines machine policy values with the licensing answer to decide what the service may do.
 * Policy values are read on every access, while the service agreement is asked once and kept.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateServiceAccessMode : IUpdateServiceAccessMode
    {
        private readonly INiLmClient nilmClient;
        private readonly IRegistryUtils regUtils;
        /// <summary>
        /// Null until IsCriticalOnly first runs.
        /// </summary>
        private bool? hasServiceAgreement;

        public UpdateServiceAccessMode(ILogger logger, INiLmClient nilmClient, IRegistryUtils regUtils)
        {
            this.nilmClient = nilmClient;
            this.regUtils = regUtils;
        }

        public bool IsDisabled
        {
            get { return 1.Equals(regUtils.GetPolicyValue("Disabled")); }
        }

        public bool IsInformationalOnly
        {
            get { return 1.Equals(regUtils.GetPolicyValue("InformationalOnly")); }
        }

        public bool IsCriticalOnly
        {
            get
            {
                // The agreement is queried even when InformationalOnly is set.
                hasServiceAgreement = hasServiceAgreement ?? nilmClient.HasServiceAgreement();
                return !IsInformationalOnly && !hasServiceAgreement.Value;
            }
        }

        public bool CanDownload(UpdateInfo update)
        {
            // Informational-only mode blocks every update. Otherwise a critical update always
            // passes and, through short-circuiting, skips the licensing query, while a
            // non-critical one needs the service agreement.
            return !IsInformationalOnly && (update.Critical || !IsCriticalOnly);
        }
    }
}
