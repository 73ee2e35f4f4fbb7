using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdatePresentation;
using TELRAVIK.UpdateWizard.UpdateView;

namespace TELRAVIK.UpdateWizard.UpdateServiceExe
{
    /// <summary>
    /// Summary description for MainWindow.
    /// </summary>
    public class MainWindow : XtraForm, IMainWindowView
    {
        private System.ComponentModel.IContainer components;
        private RelaunchLocation? initialLocation;
        private IUpdateServiceView view;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// MinimumSize is the outer size. At 640 x 497 it is 16 x 38 pixels larger than the 624 x
        /// 459 client area, which leaves room for border and caption. The Text set here is replaced
        /// by a localized title in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainWindow));
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(624, 459);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MinimumSize = new Size(640, 497);
            Name = "MainWindow";
            Text = "TELRAVIK Update Service";
            FormClosing += new FormClosingEventHandler(MainWindow_FormClosing);
            FormClosed += new FormClosedEventHandler(MainWindow_FormClosed);
            Shown += new EventHandler(MainWindow_Shown);
            ResumeLayout(false);
        }
        #endregion

        public MainWindow(IUpdateServiceView view)
        {
            InitializeComponent();

            // set up the ui
            this.view = view;
            view.ParentView = this;

            // The view must be an UpdateServiceWindow; any other implementation makes this cast
            // throw.
            UpdateServiceWindow updateServiceWindow = (UpdateServiceWindow)this.view;
            updateServiceWindow.Appearance.BackColor = Color.White;
            updateServiceWindow.Appearance.Options.UseBackColor = true;
            updateServiceWindow.Dock = DockStyle.Fill;
            updateServiceWindow.Location = new Point(0, 0);
            updateServiceWindow.Name = "updateServiceWindow";
            updateServiceWindow.TabIndex = 0;

            Controls.Add(updateServiceWindow);
        }

        private void MainWindow_Shown(object sender, EventArgs e)
        {
            // we must make sure the splash screen is hidden before we display the main window
            FrmSplashScreen.HideSplashScreen();
            // Brings the window to the foreground once the splash screen is gone.
            Activate();

            // in the auto update mode, we start updating after initializing
            if (view.Presenter.AutoUpdate)
            {
                view.Presenter.RefreshListOfUpdates();
                view.Presenter.StartDownloading();
            }
            else if (initialLocation != null)
            {
                // start check for updates to begin the prototol and populate the view
                view.Presenter.CheckForUpdatesPressed();

                // display the options dialog if specified on the command line
                if (initialLocation.Value == RelaunchLocation.Preferences)
                {
                    // Only the Preferences location adds the options dialog. Any other location
                    // behaves like a plain launch.
                    view.Presenter.DisplayOptionsDialog();
                }
            }
            else
            {
                // start check for updates to begin the prototol and populate the view
                view.Presenter.CheckForUpdatesPressed();
            }
        }

        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The layout is saved before the window is hidden. The window then disappears while
            // the report is submitted.
            view.SaveWindowLayout();

            Hide();

            // Submit whatever spots are waiting in limbo
            view.Presenter.SubmitReport(false);
        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // make sure we do the protocol correct before learing
            if (!view.Presenter.BeforeClose())
            {
                // A cancelled close does not raise FormClosed, so layout saving and report
                // submission happen only once BeforeClose agrees.
                e.Cancel = true;
            }
        }

        #region IMainWindowView Members

        public void SetLaunchLocation(RelaunchLocation location)
        {
            initialLocation = location;
        }
#endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set title
            Text = ResourceUtils.GetResourceString("Control_UpdateServiceWindow");

            // The layout is restored here, before the form is first shown and before
            // MainWindow_Shown runs.
            RestoreWindowLayout();
        }

        public void RestoreWindowLayout()
        {
            // restore current window layout
            Rectangle bounds;
            bool isMaximized;
            view.Presenter.GetWindowLayout(out bounds, out isMaximized);

            // determine if our restore bounds are suitable given attached monitors
            Rectangle inflatedBounds = bounds;
            // This shrinks the rectangle by 50 pixels on every side. For example, bounds at (100,
            // 100) sized 800 x 600 become (150, 150) sized 700 x 500, so a screen must overlap the
            // window's interior, not just its edge.
            inflatedBounds.Inflate(-50, -50);

            bool isOnActiveScreen = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Bounds.IntersectsWith(inflatedBounds))
                {
                    // the screen contains at minimum 50x50 pixels of our screen. Let's restore this location
                    isOnActiveScreen = true;
                    break;
                }
            }

            // When no screen qualifies, the designer's default bounds are kept so the window does
            // not open off-screen.
            if (isOnActiveScreen)
            {
                Bounds = bounds;
            }

            // The maximized state is applied even when the saved bounds were rejected.
            WindowState = (isMaximized ? FormWindowState.Maximized : FormWindowState.Normal);
        }

        #region IMainWindowView Members

        void IMainWindowView.Close()
        {
            Close();
        }

        void IMainWindowView.Hide()
        {
            Hide();
        }

        void IMainWindowView.Show()
        {
            Show();
        }

        FormWindowState IMainWindowView.WindowState
        {
            get { return WindowState; }
            set { WindowState = value; }
        }

        System.Drawing.Rectangle IMainWindowView.RestoreBounds
        {
            // RestoreBounds gives the normal-state bounds even while the form is maximized or
            // minimized.
            get { return RestoreBounds; }
        }
        #endregion
    }
}
