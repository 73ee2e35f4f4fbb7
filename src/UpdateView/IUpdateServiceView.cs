/*
 * Main update view the presenter drives. It shows lists, status and progress and asks the user
 * questions. CheckedUpdates supplies the manual download selection, and ShowProgress may be called
 * off the UI thread.
 */
using System.Collections.Generic;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.UpdateView
{
    public interface IUpdateServiceView
    {
        IMainWindowView ParentView { get; set; }
        IUpdateServicePresenter Presenter { get; }
        List<UpdateInfo> CheckedUpdates { get; }
        void ShowUpdates(List<UpdateInfo> updates);
        void ShowStatus(string text);
        void ShowProgress(int percent);
        bool ShowOptionsDialog(IUpdateOptions options);
        bool ConfirmCancelDownload();
        void SaveWindowLayout();
    }
}
