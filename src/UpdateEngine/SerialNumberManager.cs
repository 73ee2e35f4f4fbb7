/*
 * Implementation of ISerialNumberManager, which has no members; UpdateEngine receives it through
 * its constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class SerialNumberManager : ISerialNumberManager
    {
        public SerialNumberManager(ISerialNumberApiInterface serialNumberApi, IRegistryUtils regUtils, IUpdateConfig config, IReport report, ILogger logger)
        {
        }
    }
}
