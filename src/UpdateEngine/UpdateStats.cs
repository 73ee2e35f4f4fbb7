/*
 * Implementation of IUpdateStatistics, which has no members; UpdateEngine receives it through its
 * constructor.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateStats : IUpdateStatistics
    {
        public UpdateStats(IReport report)
        {
        }
    }
}
