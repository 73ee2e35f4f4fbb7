/*
 * Queries LicenseManager for a service agreement under a fixed product name and logs the answer
 * before returning it.
 */
using NiLicensing;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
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
            // Each call goes to LicenseManager again; UpdateServiceAccessMode keeps the first
            // answer.
            bool agreement = LicenseManager.HasServiceAgreement(Product);
            logger.Log("Service agreement", agreement.ToString());
            return agreement;
        }
    }
}
