/*
 * Drives the update program end to end, mostly through ProgramTest.Start or Ui.Run. Each callback
 * receives every form shown, returns the DialogResult it answers with, and the test asserts on the
 * strings collected along the way. Some tests run the program as a second process under mono;
 * these share the temporary log file, and later steps wait for the child's "acquired" line. Other
 * tests set registry values, cache folders or server files before a start, then check the cache,
 * registry or options afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdateServiceExe;
using TELRAVIK.UpdateWizard.UpdateView.Dialogs;
using Xunit;

namespace TELRAVIK.UpdateWizard.Tests
{
    // Through UpdateServiceExe.Main, or UpdateServiceStarter as Main joins it
    public class ProgramTests : ProgramTest
    {
        /// <summary>
        /// GetTempFileName creates the empty file, so StartChild can read it before the child has
        /// written anything.
        /// </summary>
        private readonly string log = Path.GetTempFileName();

        [Fact]
        public void StartOpensTheMainWindowWithItsTitle()
        {
            // The title must be followed by a space, so the title resource alone does not pass;
            // the same string must also carry the Download button text.
            Assert.Contains(Ui.Run(() => UpdateServiceExe.UpdateServiceExe.Main(new string[0]), Ui.Close),
                s => s.StartsWith(Res("Control_UpdateServiceWindow") + " ") && s.Contains(Res("Button_Download")));
        }

        [Fact]
        public void LogHoldsTheCommandLineAndTheEnvironment()
        {
            using (Process child = StartChild())
            {
                child.Kill();
            }
            string text = File.ReadAllText(log);
            // The child was killed once the log said "acquired", so these lines must be written
            // before the instance lock is taken.
            foreach (string line in new[] { "/log " + log, "Version: ", "User locale: ", "Update Service language: en", "Elevated: " })
                Assert.Contains(line, text);
        }

        [Fact]
        public void SecondStartSaysAnotherInstanceRunsAndExits()
        {
            using (Process child = StartChild())
            {
                try
                {
                    // Assert.Single requires the second start to produce exactly one string, the
                    // message, and nothing else.
                    Assert.Contains(Res("AnotherInstanceRunning"), Assert.Single(Ui.Run(() => UpdateServiceExe.UpdateServiceExe.Main(new string[0]), Ui.Close)));
                }
                finally
                {
                    child.Kill();
                }
            }
        }

        [Fact]
        public void UnhandledErrorWritesTheCrashFileSubmitsTheReportAndSaysSo()
        {
            // Deleting the report file first makes the later read prove that this run wrote it.
            Registry.SetValue(RegistryUtils.UserKey, "ErrorReporting", 1);
            File.Delete(UpdateConstants.ReportFileName);
            bool thrown = false;
            // The thrown flag limits the exception to the first time the main window is seen.
            var seen = Ui.Run(() => UpdateServiceExe.UpdateServiceExe.Main(new string[0]), form =>
            {
                if (form is MainWindow && !thrown)
                {
                    thrown = true;
                    // BeginInvoke defers the raise until the form's message loop runs, and
                    // OnThreadException raises the ThreadException event as an unhandled UI error
                    // would.
                    form.BeginInvoke((Action)(() => Application.OnThreadException(new InvalidOperationException("boom"))));
                }
                // Modal dialogs are dismissed with OK, and other forms get None, so they stay
                // open.
                return form.Modal ? DialogResult.OK : DialogResult.None;
            });
            Assert.Contains(seen, s => s.Contains(Res("Error_Unknown_Description", Res("ErrorContactSupportLinkText"))));
            string crash = File.ReadAllText(UpdateConstants.CrashLogFileName);
            Assert.Contains("Single instance", crash);
            Assert.Contains("boom", crash);
            Assert.Contains("UI_Unhandled_Thread", File.ReadAllText(UpdateConstants.ReportFileName));
        }

        // The program in its own process, logging; returned once it holds the instance lock
        private Process StartChild()
        {
            // UseShellExecute is false so mono is started directly, with the exe path quoted.
            Process child = Process.Start(new ProcessStartInfo("mono", String.Format("\"{0}\" /log {1}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServiceExe.exe"), log)) { UseShellExecute = false });
            // Polls at most 100 times, 200 ms apart, so it waits up to about 20 seconds; the child
            // is returned even if "acquired" never appears.
            for (int i = 0; i < 100 && !File.ReadAllText(log).Contains("acquired"); i++)
                Thread.Sleep(200);
            return child;
        }

        [Fact]
        public void CheckListsUpdatesOfOlderProductsOrSaysItFailed()
        {
            // 1.10 is newer than 1.5, though not as a string
            Registry.SetValue(Products, "Plotter", "1.10");
            string[] items = null;
            Start(form =>
            {
                if (form is MainWindow)
                    items = Ui.Find<ListView>(form).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                return Ui.Close(form);
            });
            // With Plotter at 1.10, the older Plotter updates drop out and only Acquire 2.1
            // remains.
            Assert.Equal(new[] { "Acquire 2.1" }, items);
            // A free port is used as the server address, so the next check cannot reach a server.
            ServerUrl = "http://127.0.0.1:" + FreePort() + "/";
            Assert.Contains(Res("Status_CheckFailed", ""), Start(Ui.Close).Last());
        }

        [Fact]
        public void DownloadVerifiesEachCheckedUpdate()
        {
            // Changing the served Plotter file makes its checksum differ from the catalog's, while
            // Acquire stays intact.
            File.AppendAllText(Path.Combine(Server, "files", "plotter-1.5.txt"), "changed");
            List<string> seen = Start(Download(0, 1));
            Assert.True(File.Exists(Cache("acquire-2.1/acquire-2.1.txt")));
            Assert.Contains("Plotter 1.5: " + Res("Download_Md5Mismatch"), seen.Last());
            // Both update folders remain in the cache even though the Plotter one failed
            // verification.
            Assert.Equal(new[] { "acquire-2.1", "plotter-1.5" }, Downloads());
        }

        [Fact]
        public void ClosingDuringADownloadAsksFirst()
        {
            Func<Form, DialogResult> download = Download(0);
            Assert.Contains(Start(form =>
            {
                // Tag marks that the close was already tried, so a later call for the same window
                // does nothing.
                if (form is MainWindow && form.Tag == null)
                    form.BeginInvoke((Action)(() => { download(form); form.Tag = form; form.Close(); }));
                // Yes answers the cancel question that closing mid-download raises.
                return form.Modal ? DialogResult.Yes : DialogResult.None;
            }), s => s.Contains(Res("CancelDownloadQuestion")));
        }

        [Fact]
        public void InterruptedDownloadIsResumedOrItsCacheCleared()
        {
            // A cache folder and a session.txt naming it stand in for a download that was cut off.
            Directory.CreateDirectory(Cache("acquire-2.1"));
            File.WriteAllText(Cache("session.txt"), "acquire-2.1");
            // Yes resumes the download; the first string seen must be the resume question.
            Assert.Contains(Res("ResumeSessionMessage"), Start(form => form.Modal ? DialogResult.Yes : Downloaded(form))[0]);
            Assert.True(File.Exists(Cache("acquire-2.1/acquire-2.1.txt")));
            Assert.False(File.Exists(Cache("session.txt")));

            File.WriteAllText(Cache("session.txt"), "acquire-2.1");
            // chattr +i makes the file immutable, so removing its folder fails when No asks for
            // the cache to be cleared.
            Process.Start("chattr", "+i " + Cache("acquire-2.1/acquire-2.1.txt")).WaitForExit();
            try
            {
                Assert.Contains(Res("CachedDirectoriesFailedRemoval") + "\n" + Cache("acquire-2.1"),
                    Start(form => form.Modal ? DialogResult.No : Ui.Close(form))[1]);
            }
            finally
            {
                // The flag is cleared even on failure, so the file can be deleted afterwards.
                Process.Start("chattr", "-i " + Cache("acquire-2.1/acquire-2.1.txt")).WaitForExit();
            }
        }

        [Fact]
        public void PreferencesOpensTheOptionsWhichOkSavesAndCancelLeaves()
        {
            // Cancel runs first, so its check sees AutoCheck still off; with OK first, the Cancel
            // case would see the value OK saved.
            foreach (DialogResult result in new[] { DialogResult.Cancel, DialogResult.OK })
            {
                bool answered = false;
                Start(form =>
                {
                    if (!(form is OptionsDialog))
                        return answered ? Ui.Close(form) : DialogResult.None;
                    // One assignment ticks the box and records that the dialog was reached, so
                    // other forms are closed from then on.
                    Ui.Find<CheckBox>(form).Checked = answered = true;
                    return result;
                }, "/location", "Preferences");
                Assert.True(answered);
                Assert.Equal(result == DialogResult.OK, new UpdateOptions(new UpdateConfig()).AutoCheck);
            }
        }

        [Fact]
        public void WindowLayoutIsRestoredAtTheNextStart()
        {
            // The first start moves the window; the second records where it appears, which must be
            // the bounds set before.
            Rectangle bounds = new Rectangle(120, 80, 700, 540), shown = Rectangle.Empty;
            for (int i = 0; i < 2; i++)
            {
                Start(form =>
                {
                    if (form is MainWindow)
                    {
                        shown = form.Bounds;
                        form.Bounds = bounds;
                    }
                    return Ui.Close(form);
                });
            }
            Assert.Equal(bounds, shown);
        }

        // Each policy's message, then its limit on what /autoupdate downloads
        [Theory]
        [InlineData(@"SOFTWARE\Policies\TELRAVIK\UpdateService", "Disabled", 1, "UpdateServiceDisabledMessage", 1, "")]
        [InlineData(@"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", "Enabled", 1, "UserMessage_MD5NotAllowed", 1, "")]
        [InlineData(@"SOFTWARE\Policies\TELRAVIK\UpdateService", "InformationalOnly", 1, "UserMessage_EnabledForInfoOnly", 2, "")]
        [InlineData(null, null, 0, "UserMessage_CriticalEnabledOnly", 2, "acquire-2.1")]
        [InlineData(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", 0, "UserMessage_UacDisabled", 2, "acquire-2.1 plotter-1.4 plotter-1.5")]
        public void StartShowsEachPolicyAndHoldsItsLimit(string key, string name, int value, string message, int windows, string downloaded)
        {
            // With no key, the agreement is withdrawn instead of a policy being set.
            if (key == null)
                Agreement = false;
            else
                Registry.LocalMachine.CreateSubKey(key).SetValue(name, value);
            // Downloaded closes each window unless a download is in progress, so seen counts the
            // windows shown.
            List<string> seen = Start(Downloaded, "/autoupdate");
            Assert.Contains(Res(message), seen[0]);
            Assert.Equal(windows, seen.Count);
            Assert.Equal(downloaded, String.Join(" ", Downloads()));
        }

        [Fact]
        public void RunningInstallerEndsTheStart()
        {
            string installer = Path.Combine(Server, "NIInstaller");
            // A copy of sleep named NIInstaller keeps a process of that name alive for up to 60
            // seconds.
            File.Copy("/bin/sleep", installer);
            using (Process process = Process.Start(installer, "60"))
            {
                try
                {
                    Assert.Contains(Res("NIInstallerRunning"), Assert.Single(Start(Ui.Close)));
                }
                finally
                {
                    process.Kill();
                }
            }
        }

        [Fact]
        public void NewInstallAsksThenTurnsOnTheAutomaticCheck()
        {
            // Every form is answered Yes; the second string seen is the success message.
            Assert.Contains(Res("NewInstallConfigureSuccess"), Start(form => DialogResult.Yes, "/newinstall")[1]);
            Assert.True(new UpdateOptions(new UpdateConfig()).AutoCheck);
        }

        [Fact]
        public void BackgroundCheckToastsNewUpdatesUntilSeen()
        {
            // Before BackgroundCheckDue sets AutoCheck, a background start shows nothing.
            Assert.Empty(Start(Ui.Close, "/background"));
            BackgroundCheckDue();
            // Acquire 2.1 is marked as seen, which leads to the toast formatted with 2 and 3.
            Registry.SetValue(RegistryUtils.UserKey, "SeenUpdates", "acquire-2.1");
            foreach (DialogResult answer in new[] { DialogResult.Ignore, DialogResult.OK })
            {
                List<string> seen = Start(form => form.Modal || form is MainWindow ? answer : DialogResult.None, "/background");
                Assert.Contains(Res("UpdateToastWithOld", 2, 3), seen[0]);
                // OK also opens the main window, giving two strings; Ignore stops at the toast.
                Assert.Equal(answer == DialogResult.OK ? 2 : 1, seen.Count);
            }
            // After both answers, a further background start shows nothing.
            Assert.Empty(Start(Ui.Close, "/background"));
        }

        [Fact]
        public void BackgroundCheckErrorsAreShown()
        {
            BackgroundCheckDue();
            // A catalog of just "<" cannot be parsed, which leads to the unknown-error message.
            File.WriteAllText(Path.Combine(Server, "catalog.xml"), "<");
            Assert.Contains(Res("Error_Unknown_Description", Res("ErrorContactSupportLinkText")), Assert.Single(Start(Ui.Close, "/background")));

            // The last success is stored eight days back in round-trip format, and the message is
            // formatted with that 8.
            Registry.SetValue(RegistryUtils.UserKey, "LastSuccess", DateTime.UtcNow.AddDays(-8).ToString("o"));
            ServerUrl += "missing/";
            Assert.Contains(Res("PeriodicCheckFailureMessage", 8), Assert.Single(Start(form =>
            {
                // Unticking the checkbox and answering Ignore makes the next background start
                // silent.
                Ui.Find<CheckBox>(form).Checked = false;
                return DialogResult.Ignore;
            }, "/background")));
            Assert.Empty(Start(Ui.Close, "/background"));

            // A proxy asking for credentials is asked about, then tried again with them
            HttpListener proxy = new HttpListener();
            // The assignment also points ServerUrl at the listener, so the program's requests
            // reach it.
            proxy.Prefixes.Add(ServerUrl = "http://127.0.0.1:" + FreePort() + "/");
            proxy.Start();
            int requests = 0;
            // Each of the first two requests gets 407, and then the loop ends; IsBackground keeps
            // a blocked GetContext from holding the test process open.
            new Thread(() =>
            {
                while (requests < 2)
                {
                    HttpListenerContext context = proxy.GetContext();
                    requests++;
                    context.Response.StatusCode = 407;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            Assert.Contains(Res("AskForCredentialsMessage"), Assert.Single(Start(form => DialogResult.Yes, "/background")));
            // Two requests show that the program retried after Yes answered the credentials
            // question.
            Assert.Equal(2, requests);
        }

        private void BackgroundCheckDue()
        {
            Registry.SetValue(RegistryUtils.UserKey, "AutoCheck", 1);
            // An interval of zero days makes the check due at every background start.
            Registry.SetValue(RegistryUtils.UserKey, "CheckIntervalDays", 0);
        }

        private IEnumerable<string> Downloads()
        {
            // CreateDirectory makes the cache root exist, so an empty cache yields no names
            // instead of throwing; the names are then sorted.
            return Directory.CreateDirectory(Cache("")).GetDirectories().Select(d => d.Name).OrderBy(s => s);
        }

        // Checks these items of the list and presses Download, then closes the window once it is done
        private static Func<Form, DialogResult> Download(params int[] items)
        {
            bool pressed = false;
            return form =>
            {
                if (form is MainWindow && !pressed)
                {
                    foreach (int item in items)
                        Ui.Find<ListView>(form).Items[item].Checked = true;
                    // Cast requires every control in the panel to be a Button, and Single requires
                    // exactly one to carry the Download text.
                    Ui.Find<FlowLayoutPanel>(form).Controls.Cast<Button>().Single(b => b.Text == Res("Button_Download")).PerformClick();
                    pressed = true;
                }
                // The pressed flag keeps later calls from clicking again, and from then on they
                // only wait for the download to finish.
                return Downloaded(form);
            };
        }

        // Answers dialogs with OK and closes the main window unless a download runs
        private static DialogResult Downloaded(Form form)
        {
            // Returning None while the status reads Downloading leaves the window open until the
            // download ends.
            return form is MainWindow && Ui.Find<Label>(form).Text == Res("Status_Downloading") ? DialogResult.None : Ui.Close(form);
        }
    }
}
