/*
 * Decides from per-user registry timestamps when an automatic check is due and when a run of
 * failed checks should alert the user, and tracks which update ids were already seen. RecordCheck
 * stamps every check and, on success, the last success as well. IsCheckDue and ShouldAlertFailure
 * read those stamps back through DaysSince.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class BackgroundChecker : IBackgroundChecker
    {
        // A failing check alerts once the last success is this old
        private const int FailureAlertDays = 7;
        private readonly IUpdateOptions options;
        private readonly IRegistryUtils regUtils;

        public BackgroundChecker(IReport report, IUpdateConfig config, ILogger logger, IUpdateOptions options, IRegistryUtils regUtils)
        {
            this.options = options;
            this.regUtils = regUtils;
        }

        public bool IsCheckDue
        {
            // With no stamp, DaysSince returns the interval itself, so the first check is due at
            // once. With a 7-day interval, 6.9 days truncate to 6 and wait, while 7.2 days
            // truncate to 7 and run.
            get { return options.AutoCheck && DaysSince("LastCheck", options.CheckIntervalDays) >= options.CheckIntervalDays; }
        }

        public void RecordCheck(bool success)
        {
            // The round-trip 'o' format keeps the UTC kind, which DaysSince restores with
            // RoundtripKind.
            string now = DateTime.UtcNow.ToString("o");
            regUtils.SetUserValue("LastCheck", now);
            if (success)
                regUtils.SetUserValue("LastSuccess", now);
        }

        // With no success yet there is nothing to count from
        public int DaysSinceLastSuccess
        {
            get { return DaysSince("LastSuccess", 0); }
        }

        public bool ShouldAlertFailure
        {
            get { return ContinueAlerting && DaysSinceLastSuccess >= FailureAlertDays; }
        }

        public bool ContinueAlerting
        {
            // Only a stored 0 turns alerting off; a missing value counts as on. The setter stores
            // true as 1 and false as 0.
            get { return !0.Equals(regUtils.GetUserValue("ContinueAlerting")); }
            set { regUtils.SetUserValue("ContinueAlerting", Convert.ToInt32(value)); }
        }

        public int CountNew(List<UpdateInfo> updates)
        {
            // A missing value splits into one empty id. For seen 'A;B' and updates A and C, the
            // count is 1.
            string[] seen = (regUtils.GetUserValue("SeenUpdates") as string ?? String.Empty).Split(';');
            return updates.Count(u => !seen.Contains(u.Id));
        }

        public void MarkSeen(List<UpdateInfo> updates)
        {
            // Replaces the whole list, so ids absent from this call are forgotten.
            regUtils.SetUserValue("SeenUpdates", String.Join(";", updates.Select(u => u.Id)));
        }

        private int DaysSince(string name, int never)
        {
            string value = regUtils.GetUserValue(name) as string;
            // The cast truncates partial days. A stored string that DateTime.Parse cannot read
            // throws FormatException.
            return value == null ? never : (int)(DateTime.UtcNow - DateTime.Parse(value, null, DateTimeStyles.RoundtripKind)).TotalDays;
        }
    }
}
