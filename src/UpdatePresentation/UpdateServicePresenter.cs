/*
 * Drives the main update window. It checks for updates through the engine, shows the results and
 * status on View, and downloads a chosen set on a worker task. Three pieces of state are shared
 * across calls: the last list found, the ids of a resumed session, and the token source of a
 * running download. The token source is non-null exactly while a download runs, which blocks a
 * second download and makes closing ask first. View must be set before any method that shows
 * something.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdateView;

namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public class UpdateServicePresenter : IUpdateServicePresenter
    {
        private readonly IUpdateEngine engine;
        private readonly ICommandLine commandLine;
        /// <summary>
        /// Starts empty, so an automatic download before any check chooses nothing and returns.
        /// </summary>
        private List<UpdateInfo> updates = new List<UpdateInfo>();
        /// <summary>
        /// Set by ResumeSession and cleared once a download starts. While it is set, AutoUpdate is
        /// true and only these ids are downloaded.
        /// </summary>
        private List<string> resumedUpdateIds;
        private CancellationTokenSource download;

        public UpdateServicePresenter(IUpdateEngine engine, ICommandLine commandLine, IBackgroundChecker checker)
        {
            this.engine = engine;
            this.commandLine = commandLine;
        }

        public IUpdateServiceView View { get; set; }

        // A resumed session downloads with no click, like /autoupdate
        public bool AutoUpdate
        {
            get { return commandLine.IsAutoUpdate || resumedUpdateIds != null; }
        }

        public void ResumeSession(List<string> updateIds)
        {
            resumedUpdateIds = updateIds;
        }

        public void CheckForUpdatesPressed()
        {
            RefreshListOfUpdates();
        }

        public void RefreshListOfUpdates()
        {
            View.ShowStatus(ResourceUtils.GetResourceString("Status_Checking"));
            try
            {
                // If the check throws, the earlier list stays in place both here and in the view.
                updates = engine.CheckForUpdates();
                View.ShowUpdates(updates);
                View.ShowStatus(String.Format(ResourceUtils.GetResourceString("Status_Found"), updates.Count));
            }
            catch (Exception e)
            {
                engine.Report.LogError(ErrorCode.Check_Failed, "UpdateServicePresenter.RefreshListOfUpdates", e.Message, e);
                View.ShowStatus(String.Format(ResourceUtils.GetResourceString("Status_CheckFailed"), e.Message));
            }
        }

        // Downloads off the UI thread; the result is shown back on it.
        public void StartDownloading()
        {
            // Manual mode takes the ticked rows. Automatic mode filters the last check: resumed
            // ids A and C against found A, B and C give A and C. With no session, it keeps the
            // updates the access mode allows.
            List<UpdateInfo> chosen = !AutoUpdate ? View.CheckedUpdates
                : updates.Where(u => resumedUpdateIds == null ? engine.AccessMode.CanDownload(u) : resumedUpdateIds.Contains(u.Id)).ToList();
            if (download != null || chosen.Count == 0)
                return;

            // Cleared here so that later downloads no longer follow the resumed session.
            resumedUpdateIds = null;
            download = new CancellationTokenSource();
            CancellationToken token = download.Token;
            View.ShowStatus(ResourceUtils.GetResourceString("Status_Downloading"));
            // The continuation runs on the synchronization context captured here, so this method
            // must be called on the UI thread. The continuation resets download, so another
            // download can start and closing no longer asks.
            Task.Run(() => engine.Download(chosen, token), token).ContinueWith(task =>
            {
                download = null;
                // A cancelled task gives an empty status and a fault gives its innermost message.
                // Otherwise the result's items are shown one per line, or the downloaded message
                // if there are none.
                View.ShowStatus(task.IsCanceled ? String.Empty : task.IsFaulted ? task.Exception.GetBaseException().Message
                    : task.Result.Count > 0 ? String.Join(Environment.NewLine, task.Result)
                    : ResourceUtils.GetResourceString("Status_Downloaded"));
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void ReportProgress(int percent)
        {
            View.ShowProgress(percent);
        }

        public void DisplayOptionsDialog()
        {
            // When this returns true, OptionsDialog has already copied the new values into
            // Options; this line persists them.
            if (View.ShowOptionsDialog(engine.Options))
                engine.Options.Save();
        }

        public void SubmitReport(bool force)
        {
            // force submits even when error reporting is turned off.
            if (force || engine.Report.IsErrorReportingEnabled)
                engine.Report.Submit();
        }

        // A running download is cancelled only when the user agrees
        public bool BeforeClose()
        {
            if (download == null)
                return true;
            if (!View.ConfirmCancelDownload())
                return false;
            // Only signals the token; the worker and its continuation finish later.
            download.Cancel();
            return true;
        }

        public void GetWindowLayout(out Rectangle bounds, out bool isMaximized)
        {
            bounds = engine.Options.WindowBounds;
            isMaximized = engine.Options.WindowMaximized;
        }

        public void SaveWindowLayout(Rectangle bounds, bool isMaximized)
        {
            engine.Options.WindowBounds = bounds;
            engine.Options.WindowMaximized = isMaximized;
            // Persists immediately, so the layout is kept even without an options save.
            engine.Options.Save();
        }
    }
}
