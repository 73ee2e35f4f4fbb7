/*
 * Implementation of IPluginManager, which has no members; UpdateEngine receives it through its
 * constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class PluginManager : IPluginManager
    {
        public PluginManager(IPluginRegistry pluginRegistry, IReport report)
        {
        }
    }
}
