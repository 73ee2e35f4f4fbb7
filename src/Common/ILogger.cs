/*
 * Logging contract: open a file, write timestamped lines, close it, and fetch the recent lines
 * kept in memory through GetMiniLog.
 */
namespace TELRAVIK.UpdateWizard.Common
{
    public interface ILogger
    {
        bool Enabled { get; set; }
        void Open(string path);
        void LogCommandLine();
        void Log(string text);
        void Log(string caption, string text);
        void LogError(string text);
        void Close();
        string GetMiniLog();
    }
}
