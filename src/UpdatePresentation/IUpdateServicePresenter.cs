/*
 * Contract between the main update window and its logic. The view calls the action methods when
 * buttons are clicked and when the window closes, and the presenter answers through View.
 * BeforeClose returning false keeps the window open. Window layout is read from and saved to the
 * engine options.
 */
using System.Collections.Generic;
using System.Drawing;
using TELRAVIK.UpdateWizard.UpdateView;

namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public interface IUpdateServicePresenter
    {
        IUpdateServiceView View { get; set; }
        bool AutoUpdate { get; }
        void ResumeSession(List<string> updateIds);
        void RefreshListOfUpdates();
        void CheckForUpdatesPressed();
        void StartDownloading();
        void ReportProgress(int percent);
        void DisplayOptionsDialog();
        void SubmitReport(bool force);
        bool BeforeClose();
        void GetWindowLayout(out Rectangle bounds, out bool isMaximized);
        void SaveWindowLayout(Rectangle bounds, bool isMaximized);
    }
}
