/*
 * Starts the update service process. It installs crash handlers, matches the UI culture to the
 * regional culture, and stops early for guest accounts or for non-administrators on Server 2003
 * R2. It then applies skins, parses the command line and sets up logging from either the command
 * line or the registry. Under a per-session single-instance guard it hands control to the starter
 * view. The static report and logger fields are shared with the exception handlers, which record
 * the failure, show a generic error dialog and exit the application.
 */
using System;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdatePresentation;
using TELRAVIK.UpdateWizard.UpdateView;
using DevExpress.UserSkins;
using System.Security.Principal;
using DevExpress.Skins;
using TELRAVIK.UpdateWizard.UpdateView.Dialogs;

namespace TELRAVIK.UpdateWizard.UpdateServiceExe
{
    public static class UpdateServiceExe
    {
        private static IReport report;
        private static ILogger logger;
        private static ICommandLine commandLine;
        private static IRegistryUtils regUtils;

        /// <summary>
        /// The main entry point for the application
        /// </summary>
        [STAThread]
        public static void Main(String[] args)
        {
            // Set unhandled exception handlers first
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledHandler);
            // Application.ThreadException is raised for exceptions that escape Windows Forms event
            // handlers; it is registered before any form exists so that startup UI errors also
            // reach ThreadHandler.
            Application.ThreadException += new ThreadExceptionEventHandler(ThreadHandler);

            // set up locale things
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // The UI culture is copied from the regional culture so that resource strings follow
            // the user's locale; the culture name is stored for use elsewhere.
            UpdateConstants.CurrentLocaleString = Thread.CurrentThread.CurrentCulture.Name;

            // check for guest account
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            // SetPrincipalPolicy must run first, because under the default policy CurrentPrincipal
            // is not a WindowsPrincipal and this cast would fail.
            WindowsPrincipal MyPrincipal = (WindowsPrincipal)Thread.CurrentPrincipal;
            if (MyPrincipal.IsInRole(WindowsBuiltInRole.Guest))
            {
                // The warning appears only for a launch without arguments; a launch with arguments
                // exits silently.
                if (args.Length == 0)
                {
                    AstMessageBox.Show(ResourceUtils.GetResourceString("GuestAccountBlocked"),
                                       null,
                                       AstMessageBoxIcon.Warning,
                                       AstMessageBoxButtons.OK,
                                       null,
                                       null,
                                       null,
                                       true,
                                       false,
                                       null);
                }
                // The process returns before skins, logging or the single-instance guard are set
                // up.
                return;
            }

            // check for server 2003 R2 with not admin
            if (OSUtils.IsServer2003R2() && !MyPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                if (args.Length == 0)
                {
                    AstMessageBox.Show(ResourceUtils.GetResourceString("ServerAdminRequired"),
                                       null,
                                       AstMessageBoxIcon.Warning,
                                       AstMessageBoxButtons.OK,
                                       null,
                                       null,
                                       null,
                                       true,
                                       false,
                                       null);
                }
                return;
            }

            // Visual styles and the text rendering default must be set before the first window is
            // created. The message boxes above are shown only on paths that have already returned.
            Application.EnableVisualStyles();
            // Skins
            BonusSkins.Register();
            SkinManager.EnableFormSkins();
            Application.SetCompatibleTextRenderingDefault(false);

            // Setup command line
            commandLine = new CommandLine();
            commandLine.Parse(args);

            // Read in the registry
            regUtils = new RegistryUtils();

            // If the log file path is specified in the registry use it
            String logfile = String.Empty;
            // A log path given on the command line takes precedence over the one stored in the
            // registry.
            if (commandLine.IsLogging)
            {
                logfile = commandLine.LogfilePath;
            }
            else
            {
                logfile = UpdateConstants.GetLogFile(regUtils);
            }

            // Logging
            logger = new Logger();
            // A null or empty path leaves logging disabled.
            logger.Enabled = !String.IsNullOrEmpty(logfile);

            // The logging object will log failures if it fails to open the log file
            if (logger.Enabled)
            {
                logger.Open(logfile);
                // Enabled is checked again after Open, so the environment details below are
                // written only if logging is still enabled once the file is opened.
                if (logger.Enabled)
                {
                    logger.LogCommandLine();

                    logger.Log(String.Format("Version: {0}", UpdateConstants.UpdateServiceVersionLong));

                    logger.Log(String.Format("User locale: {0} {1}",
                        Thread.CurrentThread.CurrentUICulture.Name,
                        Thread.CurrentThread.CurrentUICulture.LCID));

                    logger.Log(String.Format("Update Service language: {0}",
                        LocaleUtils.GetSupportedUserLocaleString()));

                    logger.Log(String.Format("Elevated: {0}", OSUtils.IsElevated()));
                }
            }

            // single instance enforcement
            using (SingleInstance instance = new SingleInstance("NIUpdateService", SingleInstance.Uniqueness.Session, logger))
            {
                // Reporting
                report = new Report(regUtils);

                try
                {
                    // The starter receives the same command line, registry, report and logger
                    // objects, plus the instance guard.
                    IUpdateServiceStarterView starter = new UpdateServiceStarter(commandLine, regUtils, report, logger);
                    starter.StartUpdateService(commandLine, instance);
                }
                catch (Exception ex)
                {
                    // Startup exceptions are recorded and swallowed only for a new install.
                    // Otherwise the rethrow leaves the using block, which disposes the guard, and
                    // the exception reaches UnhandledHandler.
                    if (commandLine.IsNewInstall)
                    {
                        // error during the startup process
                        RecordException(ErrorCode.Internal_UpdateService, "UpdateServiceExe:Main", ex, true);
                    }
                    else
                    {
                        throw;
                    }
                }

                // Reached only when the starter returns normally or when a new-install exception
                // has been swallowed.
                logger.Close();
            }
        }

        // unhandled exception handler for the application thread
        private static void UnhandledHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // ex is null when the thrown object is not an Exception.
            Exception ex = (args.ExceptionObject as Exception);

            RecordException(ErrorCode.UI_Unhandled_Exception, "UpdateUIMain:UnhandledHandler", ex, true);

            DisplayUnknownErrorMessage();

            // The application is asked to exit only after the error has been recorded and the user
            // has dismissed the dialog.
            Application.Exit();
        }

        // unhandled exception handler for other threads
        private static void ThreadHandler(object sender, ThreadExceptionEventArgs args)
        {
            RecordException(ErrorCode.UI_Unhandled_Thread, "UpdateUIMain:ThreadHandler", args.Exception, true);

            DisplayUnknownErrorMessage();

            Application.Exit();
        }

        /// <summary>
        /// Displays the generic Unknown Error dialog.
        /// </summary>
        public static void DisplayUnknownErrorMessage()
        {
            // The support link text fills the format item in the description resource.
            AstMessageBox.Show(String.Format(ResourceUtils.GetResourceString("Error_Unknown_Description"), ResourceUtils.GetResourceString("ErrorContactSupportLinkText")),
                               null,
                               AstMessageBoxIcon.Warning,
                               AstMessageBoxButtons.OK,
                               null,
                               null,
                               null,
                               true,
                               false,
                               null);
        }

        /// <summary>
        /// Tries to record an unhandled exception.
        /// </summary>
        private static void RecordException(ErrorCode errorCode, string location, Exception e, bool submit)
        {
            // Every step sits inside a single try with an empty catch. A failure at any point,
            // including a field that is still unassigned, silently skips the remaining steps, so
            // recording an error can never raise a second exception.
            try
            {
                if (report.IsErrorReportingEnabled)
                {
                    // The error is logged to the report first, then submitted only when submit is
                    // true; every caller shown passes true.
                    report.LogError(errorCode, location, String.Empty, e);

                    if (submit)
                    {
                        report.Submit();
                    }
                }

                // The logger is closed after the error and stack trace are written. The crash file
                // that follows is written whether or not logging was enabled, and it combines the
                // logger's mini log with the full exception text.
                if (logger.Enabled)
                {
                    logger.LogError(e.Message);
                    logger.Log("Stack Trace", e.StackTrace);
                    logger.Close();
                }

                // we create our own crash file because we want to log these rare
                // types of exceptions, ignore any exceptions in our exception
                // handler.
                File.WriteAllText(UpdateConstants.CrashLogFileName, logger.GetMiniLog() + Environment.NewLine + e.ToString());
            }
            catch
            {
            }
        }
    }
}
