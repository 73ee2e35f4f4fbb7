/*
 * Keeps at most one splash window reachable through a static field, from ShowSplashScreen until
 * HideSplashScreen.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.UpdateView
{
    // A small borderless window shown while the main window is built
    public class FrmSplashScreen : XtraForm
    {
        private static FrmSplashScreen splashScreen;

        private FrmSplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(300, 80);
            Controls.Add(new Label
            {
                Text = ResourceUtils.GetResourceString("Control_UpdateServiceWindow"),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
        }

        public static void ShowSplashScreen(IUpdateServicePresenter presenter)
        {
            splashScreen = new FrmSplashScreen();
            // Show does not block; Refresh paints the window at once, before any message loop
            // runs.
            splashScreen.Show();
            splashScreen.Refresh();
        }

        public static void HideSplashScreen()
        {
            // Calling this twice, or without showing first, does nothing.
            if (splashScreen != null)
            {
                splashScreen.Close();
                splashScreen = null;
            }
        }
    }
}
