/*
 * Collects error entries through LogError and writes them out on Submit; an optional exception is
 * added to each entry.
 */
using System;

namespace TELRAVIK.UpdateWizard.Common
{
    public interface IReport
    {
        bool IsErrorReportingEnabled { get; }
        void LogError(ErrorCode code, string location, string message, Exception e = null);
        void Submit();
    }
}
