// Stand-in for the licence manager that NiLmClient asks: it is not rebuilt, and it always refuses.
namespace NiLicensing
{
    public static class LicenseManager
    {
        public static bool HasServiceAgreement(string product)
        {
            return false;
        }
    }
}
