/*
 * Registry access plus the update server address and the local download cache folder.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IUpdateConfig : IRegistryUtils
    {
        string ServerUrl { get; }
        string CachePath { get; }
    }
}
