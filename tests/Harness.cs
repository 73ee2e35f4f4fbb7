/*
 * Runs the update service end to end inside the test process. ProgramTest resets the registry keys
 * the service reads, copies the server files to a fresh temporary folder and builds a starter
 * whose settings point at that folder. Start then parses the arguments and runs the starter under
 * Ui.Run. Ui.Run uses a WinForms timer to find each visible window and let the test answer it,
 * collecting the text of each answered window for assertions. Tests run one at a time because they
 * share the registry and Application state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Microsoft.Win32;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdateServiceExe;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELRAVIK.UpdateWizard.Tests
{
    // Each test gets a copy of the stand-in server's folder, a cache beside it, Acquire 2.0 and
    // Plotter 1.0 installed, and no other registry state of the service.
    public abstract class ProgramTest : IDisposable
    {
        protected const string Products = @"HKEY_LOCAL_MACHINE\SOFTWARE\TELRAVIK\Products";
        /// <summary>
        /// A new folder name for each test instance, so copies made by different tests never
        /// collide.
        /// </summary>
        protected readonly string Server = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        protected string ServerUrl;
        /// <summary>
        /// Set to false before Start to build the starter with no licence client.
        /// </summary>
        protected bool Agreement = true;

        protected ProgramTest()
        {
            // Clears registry state left by an earlier test before this test's state is written.
            Dispose();
            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/update-server");
            foreach (string file in Directory.GetFiles(stub, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the source folder: sub/x.xml there lands at
                // Server/sub/x.xml.
                string copy = Server + file.Substring(stub.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The trailing slash makes the file URI name a folder, so relative paths resolve
            // inside it rather than beside it.
            ServerUrl = new Uri(Server + "/").AbsoluteUri;
            Registry.SetValue(Products, "Acquire", "2.0");
            Registry.SetValue(Products, "Plotter", "1.0");
            // Each call of Main registers its handler: keep none of earlier tests'
            ThreadExceptionEventHandler handler = (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler), typeof(UpdateServiceExe.UpdateServiceExe), "ThreadHandler");
            // Removing a handler that is not attached does nothing, so nine removals undo up to
            // nine earlier registrations.
            for (int i = 0; i < 9; i++)
                Application.ThreadException -= handler;
        }

        public void Dispose()
        {
            // Passing false skips missing keys instead of throwing, so this also runs where
            // nothing was written.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\TELRAVIK", false);
            foreach (string key in new[] { @"SOFTWARE\TELRAVIK", @"SOFTWARE\Policies\TELRAVIK", @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System" })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        protected string Cache(string file)
        {
            return Path.Combine(Server, "cache", file);
        }

        // Starts the service as UpdateServiceExe.Main does, through a starter whose settings point here
        protected List<string> Start(Func<Form, DialogResult> answer, params string[] args)
        {
            CommandLine line = new CommandLine();
            line.Parse(args);
            using (SingleInstance instance = new SingleInstance("UpdateServiceTests", SingleInstance.Uniqueness.Session, new Logger()))
                return Ui.Run(() => new Starter(this, line).StartUpdateService(line, instance), answer);
        }

        protected static string Res(string name, params object[] args)
        {
            return String.Format(ResourceUtils.GetResourceString(name), args);
        }

        protected static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 asks the system for a free port, which is released again before the caller
            // binds it.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class Starter : UpdateServiceStarter
        {
            public Starter(ProgramTest test, ICommandLine line)
            {
                // Set before Initialize runs, so it receives this test's server and cache paths.
                config = new UpdateConfig { ServerUrl = test.ServerUrl, CachePath = Path.Combine(test.Server, "cache") };
                nilmClient = test.Agreement ? new ServiceAgreement() : null;
                Initialize(line, new RegistryUtils(), new Report(new RegistryUtils()), new Logger());
            }
        }

        private class ServiceAgreement : INiLmClient
        {
            public bool HasServiceAgreement()
            {
                return true;
            }
        }
    }

    // Runs the program on the test's thread while a timer hands each window it opens to the test,
    // which answers it (None leaves it open for now). Returns the text of every window answered.
    static class Ui
    {
        public static List<string> Run(Action start, Func<Form, DialogResult> answer)
        {
            List<string> seen = new List<string>();
            DateTime deadline = DateTime.Now.AddSeconds(60);
            // A Forms timer only ticks while a message loop runs, which here means inside the
            // program's dialogs and windows.
            Timer timer = new Timer { Interval = 150 };
            timer.Tick += delegate
            {
                // ToList takes a snapshot, because closing a form changes OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    // Past the deadline every window gets Abort, so the program unwinds and the
                    // assert below fails.
                    DialogResult result = DateTime.Now > deadline ? DialogResult.Abort : answer(form);
                    if (result == DialogResult.None)
                        continue;
                    seen.Add(Text(form));
                    // Setting DialogResult ends a modal ShowDialog with that result; a modeless
                    // window is closed instead.
                    if (form.Modal)
                        form.DialogResult = result;
                    else
                        form.Close();
                }
            };
            timer.Start();
            try
            {
                start();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.True(DateTime.Now < deadline, "timed out: " + String.Join(" | ", seen));
            return seen;
        }

        // Answers every dialog with OK and closes the main window
        public static DialogResult Close(Form form)
        {
            // Any other modeless window is left open.
            return form.Modal || form is MainWindow ? DialogResult.OK : DialogResult.None;
        }

        public static string Text(Control control)
        {
            // Joins a control's text with its descendants' texts, depth first: a form "T" holding
            // one label "L" gives "T L ".
            return control.Text + " " + String.Join(" ", control.Controls.Cast<Control>().Select(Text));
        }

        public static T Find<T>(Control control) where T : Control
        {
            // Direct children of type T come first, then each child's subtree in turn; returns
            // null when nothing matches.
            return control.Controls.OfType<T>().Concat(control.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(c => c != null);
        }
    }
}
