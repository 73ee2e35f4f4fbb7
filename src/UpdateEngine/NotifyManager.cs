/*
 * Implementation of INotifyManager, which has no members; UpdateEngine receives it through its
 * constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class NotifyManager : INotifyManager
    {
        public NotifyManager(IReport report, INotifyApi notifyApi)
        {
        }
    }
}
