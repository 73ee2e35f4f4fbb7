/*
 * Read-only view of parsed command-line options; until Parse runs, every property holds its
 * default, and IsLogging follows from LogfilePath being set.
 */
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.Common
{
    public interface ICommandLine
    {
        void Parse(string[] args);
        bool IsLogging { get; }
        string LogfilePath { get; }
        bool IsNewInstall { get; }
        bool IsAutoUpdate { get; }
        bool IsBackground { get; }
        RelaunchLocation? Location { get; }
    }
}
