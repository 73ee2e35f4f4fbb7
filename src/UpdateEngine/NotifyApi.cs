/*
 * Implementation of INotifyApi, which has no members; NotifyManager receives it through its
 * constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class NotifyApi : INotifyApi
    {
        public NotifyApi(IReport report, ILogger logger, IUpdateConfig config, IRegistryUtils regUtils)
        {
        }
    }
}
