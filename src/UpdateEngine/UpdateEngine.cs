/*
 * Runs the update workflow against the configured server. CheckForUpdates reads the server catalog
 * and keeps the entries that the rules engine matches to installed products. Download then fetches
 * each allowed entry into its own cache folder, checks its MD5 and reports combined progress. A
 * session file in the cache lists the ids being downloaded and survives only a run that was
 * interrupted or cancelled; GetInterruptedSession reads it, and ClearCache removes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateEngine : IUpdateEngine
    {
        private readonly IUpdateConfig config;
        private readonly IRulesEngineManager rulesEngineManager;
        private readonly IWebPipeline pipeline;
        private readonly IInstalledSoftwareInfo installedSoftwareInfo;
        /// <summary>
        /// Receives the combined percentage for all updates of one Download call.
        /// </summary>
        private readonly ProgressReport progressReport;

        public UpdateEngine(
            IPluginManager pluginManager, IPluginRegistry pluginRegistry, ISerialNumberManager serialNumberManager, IReport report,
            ILogger logger, IUpdateConfig config, INotifyManager notifyManager, IUpdateServiceAccessMode accessMode, IRulesEngineManager rulesEngineManager,
            IRegistryUtils regUtils, IWebPipeline pipeline, IUpdateOptions options, IResourceUtils resourceUtils,
            IInstalledSoftwareInfo installedSoftwareInfo, IUpdateStatistics statistics, ProgressReport progressReport)
        {
            Report = report;
            Logger = logger;
            this.config = config;
            AccessMode = accessMode;
            this.rulesEngineManager = rulesEngineManager;
            this.pipeline = pipeline;
            Options = options;
            this.installedSoftwareInfo = installedSoftwareInfo;
            this.progressReport = progressReport;
        }

        public ILogger Logger { get; private set; }
        public IReport Report { get; private set; }
        public IUpdateServiceAccessMode AccessMode { get; private set; }
        public IUpdateOptions Options { get; private set; }

        private string SessionFile
        {
            // Its presence marks a Download that did not finish.
            get { return Path.Combine(config.CachePath, "session.txt"); }
        }

        public void UseDefaultCredentials()
        {
            pipeline.UseDefaultCredentials = true;
        }

        public List<UpdateInfo> CheckForUpdates()
        {
            // Relative resolution replaces the last path segment unless the server URL ends with a
            // slash: a base path ending in 'upd' resolves to catalog.xml in the parent folder,
            // while one ending in 'upd/' resolves to the file inside upd. Network, proxy and XML
            // errors propagate to the caller.
            XDocument catalog = XDocument.Parse(pipeline.DownloadString(new Uri(new Uri(config.ServerUrl), "catalog.xml")));
            // Every update element under the root becomes an UpdateInfo, whose constructor throws
            // when a required attribute is missing.
            List<UpdateInfo> updates = rulesEngineManager.GetApplicableUpdates(
                catalog.Root.Elements("update").Select(e => new UpdateInfo(e)), installedSoftwareInfo.GetInstalledProducts());
            Logger.Log("Updates available", String.Join(", ", updates.Select(u => u.Id)));
            return updates;
        }

        // Returns a message for each update that failed
        public List<string> Download(List<UpdateInfo> updates, CancellationToken token)
        {
            List<string> errors = new List<string>();
            Directory.CreateDirectory(config.CachePath);
            // Written before any transfer, so a crash or cancellation leaves the list behind for
            // GetInterruptedSession.
            File.WriteAllLines(SessionFile, updates.Select(u => u.Id));
            // Stops between updates once cancellation is requested. A cancellation inside
            // DownloadFile instead leaves the method through its exception.
            for (int i = 0; i < updates.Count && !token.IsCancellationRequested; i++)
            {
                UpdateInfo update = updates[i];
                // Percent already completed by earlier updates, at 100 per update.
                int done = i * 100;
                try
                {
                    // A refusal is recorded like any other failure, and the loop moves on to the
                    // next update.
                    if (!AccessMode.CanDownload(update))
                        throw new UpdateServiceException(ErrorType.DownloadFailed, ResourceUtils.GetResourceString("Download_NotAllowed"), false);

                    // Each update gets a folder named by its id, and only the file-name part of
                    // its server path is kept locally.
                    string file = Path.Combine(Directory.CreateDirectory(Path.Combine(config.CachePath, update.Id)).FullName, Path.GetFileName(update.File));
                    pipeline.DownloadFile(new Uri(new Uri(config.ServerUrl), update.File), file, update.Size, token,
                        percent => progressReport.ReportProgress((done + percent) / updates.Count));
                    // The comparison ignores case because GetMd5 yields uppercase hex, while the
                    // catalog value may not be uppercase.
                    if (!String.Equals(GetMd5(file), update.Md5, StringComparison.OrdinalIgnoreCase))
                        throw new UpdateServiceException(ErrorType.DownloadFailed, ResourceUtils.GetResourceString("Download_Md5Mismatch"), false);
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    // Failures other than cancellation are collected and reported, so one bad
                    // update does not stop the rest. OperationCanceledException passes the filter
                    // and ends Download with the session file kept.
                    errors.Add(update.Name + ": " + e.Message);
                    Report.LogError(ErrorCode.Download_Failed, "UpdateEngine.Download", update.Id, e);
                }
            }
            // Keeping the session file after cancellation lets GetInterruptedSession find it.
            if (!token.IsCancellationRequested)
                File.Delete(SessionFile);
            return errors;
        }

        // The ids of the updates of an unfinished download, or null
        public List<string> GetInterruptedSession()
        {
            // Each line is one update id, as written by Download.
            return File.Exists(SessionFile) ? File.ReadAllLines(SessionFile).ToList() : null;
        }

        // Returns the folders that could not be removed
        public List<string> ClearCache()
        {
            List<string> undeleted = new List<string>();
            // File.Delete ignores a missing file, but the cache folder itself must exist, or this
            // call and GetDirectories throw DirectoryNotFoundException.
            File.Delete(SessionFile);
            // Only subfolders are removed; files that sit directly in the cache folder stay.
            foreach (string folder in Directory.GetDirectories(config.CachePath))
            {
                try
                {
                    // Deletes recursively. A locked or protected file aborts only this folder,
                    // which is then logged and returned.
                    Directory.Delete(folder, true);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Logger.LogError(e.Message);
                    undeleted.Add(folder);
                }
            }
            return undeleted;
        }

        private static string GetMd5(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                // BitConverter gives dash-separated uppercase pairs, reduced here to 32 hex
                // digits.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty);
            }
        }
    }
}
