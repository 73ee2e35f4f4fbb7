using NiLicensing;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    /// <summary>
    /// Asks the licence manager whether this computer has a service agreement.
    /// </summary>
    public class NiLmClient : INiLmClient
    {
        private const string Product = "UpdateService";
        private readonly ILogger logger;

        public NiLmClient(ILogger logger, IRegistryUtils regUtils)
        {
            this.logger = logger;
        }

        public bool HasServiceAgreement()
        {
            bool agreement = LicenseManager.HasServiceAgreement(Product);
            logger.Log("Service agreement", agreement.ToString());
            return agreement;
        }
    }
}
