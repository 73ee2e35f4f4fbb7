/*
 * Buffers formatted error lines in memory and, on Submit, appends them to the report file in the
 * temp folder. A per-user registry value decides IsErrorReportingEnabled.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TELRAVIK.UpdateWizard.Common
{
    public class Report : IReport
    {
        private readonly IRegistryUtils regUtils;
        private readonly List<string> entries = new List<string>();

        public Report(IRegistryUtils regUtils)
        {
            this.regUtils = regUtils;
        }

        public bool IsErrorReportingEnabled
        {
            // Only a stored DWORD of 1 enables reporting; a missing or different value reads as
            // off.
            get { return 1.Equals(regUtils.GetUserValue("ErrorReporting")); }
        }

        public void LogError(ErrorCode code, string location, string message, Exception e = null)
        {
            lock (entries)
            {
                // A null exception formats as empty text, which leaves a trailing space after the
                // message.
                entries.Add(String.Format("{0:s} {1} {2}: {3} {4}", DateTime.Now, code, location, message, e));
            }
        }

        public void Submit()
        {
            lock (entries)
            {
                File.AppendAllLines(UpdateConstants.ReportFileName, entries);
                // Clear runs only after a successful append, so a failed write keeps the entries
                // for the next Submit.
                entries.Clear();
            }
        }
    }
}
