/*
 * Asks whether a service agreement is in force; UpdateServiceAccessMode uses the answer.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface INiLmClient
    {
        bool HasServiceAgreement();
    }
}
