/*
 * Host window of the update view; RestoreBounds and WindowState feed the saved layout.
 */
using System.Drawing;
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.UpdateView
{
    public interface IMainWindowView
    {
        void Close();
        void Hide();
        void Show();
        FormWindowState WindowState { get; set; }
        Rectangle RestoreBounds { get; }
        void SetLaunchLocation(RelaunchLocation location);
    }
}
