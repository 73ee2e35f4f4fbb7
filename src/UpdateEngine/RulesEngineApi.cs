/*
 * Implementation of IRulesEngineApi, which has no members; it is passed to the RulesEngineManager
 * constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class RulesEngineApi : IRulesEngineApi
    {
        public RulesEngineApi(IReport report, IRegistryUtils regUtils, IUpdateConfig config)
        {
        }
    }
}
