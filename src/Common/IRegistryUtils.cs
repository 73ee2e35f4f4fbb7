/*
 * Named-value access to a per-user store that can be written and a policy store that is only read.
 */
namespace TELRAVIK.UpdateWizard.Common
{
    public interface IRegistryUtils
    {
        object GetUserValue(string name);
        void SetUserValue(string name, object value);
        object GetPolicyValue(string name);
    }
}
