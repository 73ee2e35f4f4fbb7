/*
 * View side of startup. It has a message for each reason a launch stops early, and toasts that
 * return an UpdatesAvailableAction. Proxy-credential and resume-session prompts return the user's
 * DialogResult. RunMainWindow opens the interactive window, with or without a splash screen.
 * DisplayToastError also hands back, through its out parameter, whether the user wants failure
 * alerts to continue.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public interface IUpdateServiceStarterView
    {
        void DisplayAnotherInstanceRunningMessage();
        void DisplayNIInstallerRunningMessage();
        UpdatesAvailableAction DisplayToast(int newUpdates, int totalUpdates);
        DialogResult DisplayAskForCredentialsMessage();
        UpdatesAvailableAction DisplayToastError(int daysSinceLastSuccess, out bool continueAlerting);
        void RunMainWindow(RelaunchLocation? startupLocation, bool showSplashScreen);
        void StartUpdateService(ICommandLine line, SingleInstance singleInstance);
        void DisplayUnknownErrorMessage();
        bool DisplayNewInstallMessage();
        void DisplayFailedCacheRemovalWarningMessage(List<string> undeletedDirectories);
        void DisplayNewConfigureSuccessMessage();
        void DisplayUpdateServiceDisabledMessage();
        void DisplayInformationalOnlyMessage();
        void DisplayCriticalOnlyMessage();
        void DisplayUacDisabledMessage();
        void DisplayMD5NotAllowedMessage();
        DialogResult DisplayResumeSessionMessage();
    }
}
