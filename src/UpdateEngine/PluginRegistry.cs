/*
 * Implementation of IPluginRegistry, which has no members; it is passed to the PluginManager and
 * UpdateEngine constructors.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class PluginRegistry : IPluginRegistry
    {
        public PluginRegistry(IRegistryUtils regUtils, IReport report, ILogger logger)
        {
        }
    }
}
