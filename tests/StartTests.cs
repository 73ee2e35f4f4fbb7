using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateServiceExe;
using Xunit;

namespace TELRAVIK.UpdateWizard.Tests
{
    // Through UpdateServiceExe.Main, as the program starts
    public class StartTests : ProgramTest
    {
        private readonly string log = Path.GetTempFileName();

        [Fact]
        public void StartOpensTheMainWindowWithItsTitle()
        {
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
                    Assert.Equal(new[] { Res("AnotherInstanceRunning") },
                        Ui.Run(() => UpdateServiceExe.UpdateServiceExe.Main(new string[0]), Ui.Close).ConvertAll(s => s.Split('\n')[0].Trim()));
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
            Registry.SetValue(RegistryUtils.UserKey, "ErrorReporting", 1);
            File.Delete(UpdateConstants.ReportFileName);
            bool thrown = false;
            var seen = Ui.Run(() => UpdateServiceExe.UpdateServiceExe.Main(new string[0]), form =>
            {
                if (form is MainWindow && !thrown)
                {
                    thrown = true;
                    Application.OnThreadException(new InvalidOperationException("boom"));
                }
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
            Process child = Process.Start(new ProcessStartInfo("mono", String.Format("\"{0}\" /log {1}", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServiceExe.exe"), log)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.ReadAllText(log).Contains("acquired"); i++)
                Thread.Sleep(200);
            return child;
        }
    }
}
