/*
 * Acts as the startup view of the update service program. It builds the engine, background checker
 * and presenters, then shows whatever dialogs, toast notices and main window those presenters ask
 * for. Initialize creates each dependency only when its field is still null, so a subclass can set
 * fields beforehand to supply its own implementations. StartUpdateService hands control to the
 * starter presenter. That presenter calls back into the Display and Run methods here through the
 * view interface. Update notices first try a Windows 8 notification from a separately loaded
 * assembly and fall back to a toast dialog when that fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.LookAndFeel;

using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdatePresentation;
using TELRAVIK.UpdateWizard.UpdateView;
using TELRAVIK.UpdateWizard.UpdateView.Dialogs;

namespace TELRAVIK.UpdateWizard.UpdateServiceExe
{
    /// <summary>
    /// All collaborators are kept in protected fields, so a derived class can reach or replace
    /// them, and the view methods read them.
    /// </summary>
    public class UpdateServiceStarter:IUpdateServiceStarterView
    {
        /// <summary>
        /// Each field below is assigned by Initialize only if it is still null. A value set by a
        /// subclass before calling Initialize is therefore kept rather than overwritten.
        /// </summary>
        protected IUpdateServiceStarterPresenter starterPresenter;
        protected IUpdateServicePresenter presenter;
        protected IUpdateEngine engine;
        protected IBackgroundChecker checker;
        protected IPluginManager pluginManager;
        protected IPluginRegistry pluginRegistry;
        protected ISerialNumberManager serialNumberManager;
        protected ISerialNumberApiInterface serialNumberApi;
        protected IUpdateConfig config;
        protected INotifyManager notifyManager;
        protected INotifyApi notifyApi;
        protected IUpdateServiceAccessMode accessMode;
        protected INiLmClient nilmClient;
        protected IRulesEngineManager rulesEngineManager;
        protected IRulesEngineApi rulesEngineApi;
        protected IWebPipeline pipeline;
        protected IUpdateOptions options;
        protected IResourceUtils resourceUtils;
        protected IInstalledSoftwareInfo installedSoftwareInfo;
        protected IUpdateStatistics statistics;
        /// <summary>
        /// Shared with the engine, and its Presenter property is pointed at the update service
        /// presenter once that presenter exists.
        /// </summary>
        protected ProgressReport progressReport;

        /// <summary>
        /// Builds the full object graph at once, so the instance is usable as soon as the
        /// constructor returns.
        /// </summary>
        public UpdateServiceStarter(ICommandLine commandLine, IRegistryUtils regUtils, IReport report, ILogger logger)
        {
            Initialize(commandLine, regUtils, report, logger);
        }

        /// <summary>
        /// Leaves every field null; a derived class must call Initialize itself, otherwise methods
        /// such as DisplayToast fail on the null engine.
        /// </summary>
        protected UpdateServiceStarter()
        {
        }

        /// <summary>
        /// Creates objects in dependency order: each constructor below only receives objects made
        /// on earlier lines, so moving a line above one of its inputs would pass null.
        /// </summary>
        protected void Initialize(ICommandLine commandLine, IRegistryUtils regUtils, IReport report, ILogger logger)
        {
            // Note: Need to ensure that the order that objects are created below is acceptable
            //		 with whatever dependencies exist.  Some objects (like presenters) may fire 
            //		 events early such that objects that receive those events need to be created first.
            //		 Otherwise events may be lost.
            pluginRegistry = pluginRegistry ?? new PluginRegistry(regUtils, report, logger);
            // Takes the registry from the previous line, so the registry has to be created first.
            pluginManager = pluginManager ?? new PluginManager(pluginRegistry, report);

            serialNumberApi = serialNumberApi ?? new SerialNumberApi(report);
            config = config ?? new UpdateConfig();
            // Needs the API and config built on the two lines above.
            serialNumberManager = serialNumberManager ?? new SerialNumberManager(serialNumberApi, regUtils, config, report, logger);

            notifyApi = notifyApi ?? new NotifyApi(report, logger, config, regUtils);
            notifyManager = notifyManager ?? new NotifyManager(report, notifyApi);

            nilmClient = nilmClient ?? new NiLmClient(logger, regUtils);
            // The access mode is built on the license client created just before it.
            accessMode = accessMode ?? new UpdateServiceAccessMode(logger, nilmClient, regUtils);
            rulesEngineApi = rulesEngineApi ?? new RulesEngineApi(report, regUtils, config);
            rulesEngineManager = rulesEngineManager ?? new RulesEngineManager(report, rulesEngineApi);

            pipeline = pipeline ?? new WebPipeline(report, logger);
            options = options ?? new UpdateOptions(config);
            resourceUtils = resourceUtils ?? new ResourceUtils();
            installedSoftwareInfo = installedSoftwareInfo ?? new InstalledSoftwareInfo(report);
            statistics = statistics ?? new UpdateStats(report);

            progressReport = progressReport ?? new ProgressReport();

            // Receives nearly every object created above plus the progress report, so it has to
            // come after all of them. If engine was preset, those objects are still created here
            // but this instance never uses them.
            engine = engine ?? new UpdateEngine.UpdateEngine(
                        pluginManager, pluginRegistry, serialNumberManager, report, 
                        logger, config, notifyManager, accessMode, rulesEngineManager, 
                        regUtils, pipeline, options, resourceUtils, 
                        installedSoftwareInfo, statistics, progressReport);

            // The checker does not depend on the engine, but both are needed by the presenters
            // that follow.
            checker = checker ?? new BackgroundChecker(
                        report, config, logger, options, regUtils);

            // Wraps the engine and checker; the command line is only used here.
            presenter = presenter ?? new UpdateServicePresenter(
                        engine, commandLine, checker);
            // Assigned on every call, even when progressReport was preset, so progress is always
            // routed to the presenter chosen above.
            progressReport.Presenter = presenter;

            // The starter presenter gets this instance both as a constructor argument and through
            // View below.
            starterPresenter = starterPresenter ?? new UpdateServiceStarterPresenter(
                        engine, this, presenter, checker);
            // Reassigning View means a preset starter presenter also ends up talking to this
            // instance.
            starterPresenter.View = this;

            // Set defaults for the DevExpress objects
            AppearanceObject.DefaultFont = ResourceUtils.CreateFont(8.25F, System.Drawing.FontStyle.Regular);
            ImagesComparer.CryptoServiceProvider = CryptoServiceProvider.SHA1;
            // These are static, process-wide DevExpress settings, so they apply to every control
            // and form created later, including the main window.
            UserLookAndFeel.Default.Style = LookAndFeelStyle.Skin;
            UserLookAndFeel.Default.SkinName = "Blue";
        }
        #region IUpdateServiceStarterView Members

        /// <summary>
        /// Warning with only an OK button and no header; the button result is discarded because
        /// there is no choice to make.
        /// </summary>
        public void DisplayAnotherInstanceRunningMessage()
        {
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            bool useHeader = false;

            AstMessageBox.Show(
                       ResourceUtils.GetResourceString("AnotherInstanceRunning"),
                       null,
                       AstMessageBoxIcon.Warning,
                       buttons,
                       null,
                       null,
                       null,
                       true,
                       useHeader);
        }

        /// <summary>
        /// Same layout as the other-instance warning, with a different resource text.
        /// </summary>
        public void DisplayNIInstallerRunningMessage() {
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            bool useHeader = false;

            AstMessageBox.Show(
                       ResourceUtils.GetResourceString("NIInstallerRunning"),
                       null,
                       AstMessageBoxIcon.Warning,
                       buttons,
                       null,
                       null,
                       null,
                       true,
                       useHeader);
        }

        /// <summary>
        /// Returns Closed without showing anything when there is nothing new. Otherwise it picks
        /// the wording from the counts, logs it, and shows a notice.
        /// </summary>
        public virtual UpdatesAvailableAction DisplayToast(int newUpdates, int totalUpdates)
        {
            if (newUpdates < 1)
            {
                return UpdatesAvailableAction.Closed;
            }

            string message;

            // Examples: new 3 of 3 uses UpdateToastNew with 3; new 1 of 1 uses
            // UpdateToastNewSingle; new 1 of 4 uses UpdateToastWithOldOneNew with 4; new 2 of 5
            // uses UpdateToastWithOld with 2 and 5.
            if (newUpdates == totalUpdates)
            {
                if (newUpdates == 1)
                    message = ResourceUtils.GetResourceString("UpdateToastNewSingle");
                else
                    message = string.Format(ResourceUtils.GetResourceString("UpdateToastNew"), newUpdates);
            }
            else if (newUpdates == 1)
            {
                message = string.Format(ResourceUtils.GetResourceString("UpdateToastWithOldOneNew"), totalUpdates);
            }
            else
            {
                message = string.Format(ResourceUtils.GetResourceString("UpdateToastWithOld"), newUpdates, totalUpdates);
            }

            engine.Logger.Log("New updates found, displaying toast message: '" + message + "'");
            
            // Windows 8 specific toast notification
            if(OSUtils.IsWin8OrLater()) 
            {
                // A user action from the notification is returned directly. NotificationFailed or
                // UseToastDisplay fall through to the toast dialog, which is also the only path on
                // older Windows.
                UpdatesAvailableAction action = DisplayWindows8Notification(message);

                // Use toast if notification failed
                if (action != UpdatesAvailableAction.NotificationFailed &&
                    action != UpdatesAvailableAction.UseToastDisplay)
                {
                    return action;
                }
            }
            
            return DisplayToastForUpdates(message);
        }

        /// <summary>
        /// Attempts to display a Windows 8 notification.
        /// </summary>
        /// <param name="message"></param>
        /// <returns>The action as a result of the interactions with the notification.</returns>
        private UpdatesAvailableAction DisplayWindows8Notification(string message)
        {
            // Returns NotificationFailed when the helper is null or when Show answers
            // UseToastDisplay. Returns UseToastDisplay on any exception. DisplayToast treats both
            // values as a request to show the toast dialog.
            engine.Logger.Log("Displaying Windows 8 notification");
            UpdatesAvailableAction action = UpdatesAvailableAction.None;
            try
            {
                IUpdatesAvailable updatesAvail = GetUpdatesAvailableUtil();         
                if (updatesAvail == null)
                {
                    return UpdatesAvailableAction.NotificationFailed;
                }
                
                action = updatesAvail.Show(ResourceUtils.GetResourceString("Win8NotificationTitle"), message);

                // The helper asked for a toast instead, so this is reported as an internal error
                // and passed back as NotificationFailed.
                if (action == UpdatesAvailableAction.UseToastDisplay)
                {
                    engine.Report.LogError(
                            ErrorCode.InternalError,
                            "UpdateServiceStarter.DisplayWindows8Notification",
                            "Attempt to show Windows 8 'Updates Available' notification failed. Displaying toast dialog instead.");
                    return UpdatesAvailableAction.NotificationFailed;
                }

            }
            catch (Exception e)
            {
                // Failures such as a missing or unloadable helper assembly end here. They are
                // logged to both the logger and the report, and the method returns instead of
                // rethrowing.
                engine.Logger.LogError("Attempt to show Windows 8 'Updates Available' notification failed. Displaying toast dialog instead. "
                    + "Exception message: " + e.Message);
                engine.Report.LogError(
                            ErrorCode.InternalError,
                            "UpdateServiceStarter.DisplayWindows8Notification",
                            "Attempt to show Windows 8 'Updates Available' notification failed. Displaying toast dialog instead.", e);
                action = UpdatesAvailableAction.UseToastDisplay;
            }
            return action;
        }

        /// <summary>
        /// Yes/No with a header; the raw DialogResult goes to the caller, which decides what each
        /// button means.
        /// </summary>
        public DialogResult DisplayAskForCredentialsMessage()
        {
            AstMessageBoxButtons buttons = AstMessageBoxButtons.YesNo;

            bool useHeader = true;

            return AstMessageBox.Show(
                ResourceUtils.GetResourceString("AskForCredentialsMessage"),
                null,
                AstMessageBoxIcon.Warning,
                buttons,
                null,
                null,
                null,
                true,
                useHeader);
        }

        /// <summary>
        /// Loads niusw8util.dll from the update service directory. It reads the assembly name from
        /// the file and overwrites its public key with this executable's own key. It then loads it
        /// and creates the first class, in GetTypes order, that implements IUpdatesAvailable. That
        /// class needs a public parameterless constructor. If no class matches, an
        /// UpdateServiceException is thrown.
        /// </summary>
        private IUpdatesAvailable GetUpdatesAvailableUtil()
        {
            // Establish path to ZenbeNixW8Util
            string execPath = UpdateConstants.GetUpdateServicePath();
            string niUpdateUtilPath = Path.Combine(execPath, "niusw8util.dll");
            // Get assembly name to establish public key
            AssemblyName name = AssemblyName.GetAssemblyName(niUpdateUtilPath);
            // The flag marks the name as carrying a full public key rather than a token, which
            // SetPublicKey on the next line provides.
            name.Flags = AssemblyNameFlags.PublicKey;
            name.SetPublicKey(Assembly.GetExecutingAssembly().GetName().GetPublicKey());
            Assembly asm = Assembly.Load(name);
            foreach (Type type in asm.GetTypes())
            {
                // GetInterface matches by the interface's full type name from ToString, not by
                // type identity.
                if (type.IsClass && type.GetInterface(typeof(IUpdatesAvailable).ToString()) != null)
                {
                    return (IUpdatesAvailable)Activator.CreateInstance(type);
                }
            }
            throw new UpdateServiceException(
                        ErrorType.InternalError, "IUpdatesAvailable was not found in niusw8util.dll", false);         
        }

        /// <summary>
        /// Puts the day count into the failure message. continueAlerting is whatever the dialog
        /// reported when it closed.
        /// </summary>
        public UpdatesAvailableAction DisplayToastError(int daysSinceLastSuccess, out bool continueAlerting)
        {
            string toastMessage = string.Format(ResourceUtils.GetResourceString("PeriodicCheckFailureMessage"), daysSinceLastSuccess.ToString());
            string toastTitle = ResourceUtils.GetResourceString("PeriodicCheckFailureTitle");

            return DisplayToastForPeriodicCheckFailure(toastMessage, toastTitle, out continueAlerting);
        }

        /// <summary>
        /// Blocks in Application.Run until the main window closes. The splash screen, if shown, is
        /// hidden in finally even when window creation or the message loop throws.
        /// </summary>
        public void RunMainWindow(RelaunchLocation? startupLocation, bool showSplashScreen)
        {
            if (showSplashScreen)
            {
                FrmSplashScreen.ShowSplashScreen(presenter);
            }

            try
            {
                // The main window wraps the update service view, which in turn talks to the shared
                // presenter.
                IUpdateServiceView updateServiceView = new UpdateServiceWindow(presenter);
                IMainWindowView mainWindowView = new MainWindow(updateServiceView);

                // Reading Handle on a WinForms form forces its window handle to be created, so the
                // pipeline receives a valid handle before the message loop starts.
                pipeline.SetMainWindowHandle(((MainWindow)mainWindowView).Handle);

                // Without a location the main window uses its own default starting point.
                if (startupLocation.HasValue)
                {
                    mainWindowView.SetLaunchLocation(startupLocation.Value);
                }

                Application.Run((MainWindow)mainWindowView);
            }
            finally
            {
                FrmSplashScreen.HideSplashScreen();
            }
        }

        #endregion

        /// <summary>
        /// Hands the whole startup decision to the starter presenter, which calls back into this
        /// view's methods.
        /// </summary>
        public void StartUpdateService(
            ICommandLine line,
            SingleInstance singleInstance)
        {
            starterPresenter.StartUpdateService(
                line, singleInstance);
        }

        /// <summary>
        /// Forwards to the static helper on the program class so the message matches the one used
        /// elsewhere.
        /// </summary>
        public void DisplayUnknownErrorMessage()
        {
            UpdateServiceExe.DisplayUnknownErrorMessage();
        }

        #region IUpdateServiceStarterView Members

        /// <summary>
        /// Only Yes returns true, so No and Cancel both give false. The resource text receives
        /// Environment.NewLine as its first format argument.
        /// </summary>
        public bool DisplayNewInstallMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Question;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.YesNoCancel;

            bool useHeader = false;

            return AstMessageBox.Show(
                string.Format(ResourceUtils.GetResourceString("NewInstallToastBody"), System.Environment.NewLine),
                null,
                icon,
                buttons, 
                null,
                null,
                null,
                true,
                useHeader) == DialogResult.Yes;
        }

        /// <summary>
        /// The message is the resource heading followed by one directory per line. An empty list
        /// shows just the heading, and a null list throws in the foreach.
        /// </summary>
        public void DisplayFailedCacheRemovalWarningMessage(List<string> undeletedDirectories)
        {
            StringBuilder sb = new StringBuilder(ResourceUtils.GetResourceString("CachedDirectoriesFailedRemoval"));
            foreach (string dir in undeletedDirectories)
            {
                // "\n" is used here, unlike the Environment.NewLine passed in
                // DisplayNewInstallMessage.
                sb.AppendFormat("\n{0}", dir);
            }

            {
                AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

                bool useHeader = true;

                AstMessageBox.Show(
                    sb.ToString(),
                    null,
                    AstMessageBoxIcon.Warning,
                    buttons,
                    null,
                    null,
                    null,
                    true,
                    useHeader);

            }
        }



        #endregion


        /// <summary>
        /// OK maps to ShowUpdatesNow and Ignore to RemindMeLater; every other result, such as
        /// closing the dialog, maps to Closed.
        /// </summary>
        private static UpdatesAvailableAction DisplayToastForUpdates(string toastMessage)
        {
            using (ToastDialog dialog = new ToastDialog(toastMessage))
            {
                DialogResult result = dialog.ShowDialog();

                switch (result)
                {
                    case DialogResult.OK:
                        return UpdatesAvailableAction.ShowUpdatesNow;
                    case DialogResult.Ignore:
                        return UpdatesAvailableAction.RemindMeLater;
                    default:
                        return UpdatesAvailableAction.Closed;
                }
            }
        }

        /// <summary>
        /// Uses the same result mapping as DisplayToastForUpdates and also hands back the dialog's
        /// ContinueAlerting value.
        /// </summary>
        private static UpdatesAvailableAction DisplayToastForPeriodicCheckFailure(string toastMessage, string toastTitle, out bool continueAlerting)
        {
            UpdatesAvailableAction returnVal;
            DialogResult result;
            using (ToastErrorDialog dialog = new ToastErrorDialog(toastMessage, toastTitle))
            {
                result = dialog.ShowDialog();
                // Read inside the using block, before the dialog is disposed.
                continueAlerting = dialog.ContinueAlerting;

                switch (result)
                {
                    case DialogResult.OK:
                        returnVal = UpdatesAvailableAction.ShowUpdatesNow;
                        break;
                    case DialogResult.Ignore:
                        returnVal = UpdatesAvailableAction.RemindMeLater;
                        break;
                    default:
                        returnVal = UpdatesAvailableAction.Closed;
                        break;
                }
            }
            return returnVal;
        }


        #region IUpdateServiceStarterView Members


        /// <summary>
        /// Information box with OK and no header; nothing is returned.
        /// </summary>
        public void DisplayNewConfigureSuccessMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Information;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            bool useHeader = false;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("NewInstallConfigureSuccess"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                useHeader);


        }

        /// <summary>
        /// Warning with OK and a header, like the informational-only, critical-only, UAC and MD5
        /// messages that follow, each with its own resource text.
        /// </summary>
        public void DisplayUpdateServiceDisabledMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Warning;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("UpdateServiceDisabledMessage"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
        }

        /// <summary>
        /// Same layout as the disabled message, only the resource key differs.
        /// </summary>
        public void DisplayInformationalOnlyMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Warning;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("UserMessage_EnabledForInfoOnly"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
        }

        /// <summary>
        /// Same warning layout, used for the critical-only resource text.
        /// </summary>
        public void DisplayCriticalOnlyMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Warning;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("UserMessage_CriticalEnabledOnly"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
		}

        /// <summary>
        /// Same warning layout, with the UAC resource text.
        /// </summary>
        public void DisplayUacDisabledMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Warning;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("UserMessage_UacDisabled"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
        }

        /// <summary>
        /// Same warning layout, with the MD5 resource text.
        /// </summary>
        public void DisplayMD5NotAllowedMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Warning;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.OK;

            AstMessageBox.Show(
                ResourceUtils.GetResourceString("UserMessage_MD5NotAllowed"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
        }

        #endregion

        /// <summary>
        /// Question with Yes and No, where the button set's name marks No as the default. The
        /// result goes back to the caller unchanged.
        /// </summary>
        public DialogResult DisplayResumeSessionMessage()
        {
            AstMessageBoxIcon icon = AstMessageBoxIcon.Question;
            AstMessageBoxButtons buttons = AstMessageBoxButtons.YesNoDefaultNo;

            return AstMessageBox.Show(
                ResourceUtils.GetResourceString("ResumeSessionMessage"),
                null,
                icon,
                buttons,
                null,
                null,
                null,
                true,
                true);
        }
    }
}
