/*
 * Entry point for the update workflow: check the server for applicable updates, download them with
 * cancellation, detect a download left unfinished and clear the cache. It also exposes the shared
 * logger, report, access mode and options.
 */
using System.Collections.Generic;
using System.Threading;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IUpdateEngine
    {
        ILogger Logger { get; }
        IReport Report { get; }
        IUpdateServiceAccessMode AccessMode { get; }
        IUpdateOptions Options { get; }
        void UseDefaultCredentials();
        List<UpdateInfo> CheckForUpdates();
        List<string> Download(List<UpdateInfo> updates, CancellationToken token);
        List<string> GetInterruptedSession();
        List<string> ClearCache();
    }
}
