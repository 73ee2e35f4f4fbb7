/*
 * Contract for scheduling automatic checks, recording their outcome, deciding on failure alerts
 * and counting updates not yet seen.
 */
using System.Collections.Generic;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IBackgroundChecker
    {
        bool IsCheckDue { get; }
        void RecordCheck(bool success);
        int DaysSinceLastSuccess { get; }
        bool ShouldAlertFailure { get; }
        bool ContinueAlerting { get; set; }
        int CountNew(List<UpdateInfo> updates);
        void MarkSeen(List<UpdateInfo> updates);
    }
}
