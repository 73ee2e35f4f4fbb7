/*
 * Decides what one launch of the update service does. StartUpdateService tests conditions in a
 * fixed order and acts on the first that holds: another instance, an installer running, the
 * service disabled, FIPS policy, a new install, a background check, and otherwise the interactive
 * window. A background check retries once with default credentials if the proxy asks and the user
 * agrees. It then records success or failure with the checker and shows a toast. Before the
 * interactive window opens, an interrupted session is either handed to the main presenter or its
 * cache is cleared.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;

namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public class UpdateServiceStarterPresenter : IUpdateServiceStarterPresenter
    {
        private readonly IUpdateEngine engine;
        private readonly IUpdateServicePresenter presenter;
        private readonly IBackgroundChecker checker;

        public UpdateServiceStarterPresenter(IUpdateEngine engine, IUpdateServiceStarterView view, IUpdateServicePresenter presenter, IBackgroundChecker checker)
        {
            this.engine = engine;
            View = view;
            this.presenter = presenter;
            this.checker = checker;
        }

        public IUpdateServiceStarterView View { get; set; }

        public void StartUpdateService(ICommandLine line, SingleInstance singleInstance)
        {
            IUpdateServiceAccessMode accessMode = engine.AccessMode;
            if (!singleInstance.IsFirstInstance)
                View.DisplayAnotherInstanceRunningMessage();
            else if (OSUtils.IsInstallerRunning())
                View.DisplayNIInstallerRunningMessage();
            else if (accessMode.IsDisabled)
                View.DisplayUpdateServiceDisabledMessage();
            else if (OSUtils.IsFipsPolicyEnabled())
                View.DisplayMD5NotAllowedMessage();
            else if (line.IsNewInstall)
                ConfigureNewInstall();
            else if (line.IsBackground)
                CheckInBackground(line);
            else
            {
                // The two restriction notices exclude each other; the UAC notice below is shown
                // independently of them.
                if (accessMode.IsInformationalOnly)
                    View.DisplayInformationalOnlyMessage();
                else if (accessMode.IsCriticalOnly)
                    View.DisplayCriticalOnlyMessage();

                if (OSUtils.IsUacDisabled())
                    View.DisplayUacDisabledMessage();

                // Runs before RunMainWindow so that the main presenter's AutoUpdate already
                // reflects a resumed session when the window opens.
                ResumeOrClearSession();
                View.RunMainWindow(line.Location, true);
            }
        }

        private void ConfigureNewInstall()
        {
            // AutoCheck is turned on and saved only when the user accepts; declining changes
            // nothing.
            if (View.DisplayNewInstallMessage())
            {
                engine.Options.AutoCheck = true;
                engine.Options.Save();
                View.DisplayNewConfigureSuccessMessage();
            }
        }

        // A check that can't reach the server counts as failed; any other error is unexpected.
        private void CheckInBackground(ICommandLine line)
        {
            // When no check is due, nothing is recorded or shown.
            if (!checker.IsCheckDue)
                return;

            List<UpdateInfo> updates;
            try
            {
                updates = CheckAskingForCredentials();
            }
            catch (Exception e)
            {
                engine.Report.LogError(ErrorCode.Check_Failed, "UpdateServiceStarterPresenter.CheckInBackground", e.Message, e);
                // Anything other than a network or service error shows the generic message and is
                // not recorded as a failed check.
                if (!(e is WebException || e is UpdateServiceException))
                {
                    View.DisplayUnknownErrorMessage();
                    return;
                }
                checker.RecordCheck(false);
                if (checker.ShouldAlertFailure)
                {
                    bool continueAlerting;
                    // The checkbox state is stored whichever button closed the toast.
                    UpdatesAvailableAction choice = View.DisplayToastError(checker.DaysSinceLastSuccess, out continueAlerting);
                    checker.ContinueAlerting = continueAlerting;
                    if (choice == UpdatesAvailableAction.ShowUpdatesNow)
                        View.RunMainWindow(line.Location, false);
                }
                return;
            }

            checker.RecordCheck(true);
            // The first count is the updates not yet seen: 5 found with 2 new gives 2 of 5. The
            // window opens without a splash screen in both background paths.
            UpdatesAvailableAction action = View.DisplayToast(checker.CountNew(updates), updates.Count);
            // Remind me later leaves them new for the next check
            if (action != UpdatesAvailableAction.RemindMeLater)
                checker.MarkSeen(updates);
            if (action == UpdatesAvailableAction.ShowUpdatesNow)
                View.RunMainWindow(line.Location, false);
        }

        private List<UpdateInfo> CheckAskingForCredentials()
        {
            try
            {
                return engine.CheckForUpdates();
            }
            catch (UpdateServiceException e) when (e.ErrorType == ErrorType.ProxyAuthenticationRequired)
            {
                if (View.DisplayAskForCredentialsMessage() != DialogResult.Yes)
                    throw;
                // One retry only; if it fails again, the exception goes to the caller.
                engine.UseDefaultCredentials();
                return engine.CheckForUpdates();
            }
        }

        private void ResumeOrClearSession()
        {
            // Null means there is no interrupted session; an empty list still prompts.
            List<string> session = engine.GetInterruptedSession();
            if (session == null)
                return;

            if (View.DisplayResumeSessionMessage() == DialogResult.Yes)
            {
                presenter.ResumeSession(session);
                return;
            }
            // Any answer other than Yes clears the cache, and directories that could not be
            // deleted are listed to the user.
            List<string> undeleted = engine.ClearCache();
            if (undeleted.Count > 0)
                View.DisplayFailedCacheRemovalWarningMessage(undeleted);
        }
    }
}
