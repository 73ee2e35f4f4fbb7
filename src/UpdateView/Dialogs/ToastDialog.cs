/*
 * Shows a small always-on-top notice with Remind later and Show now buttons, placed in the primary
 * screen's bottom-right corner when it loads.
 */
using System.Drawing;
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public class ToastDialog : AstMessageBox
    {
        public ToastDialog(string message)
            : this(message, ResourceUtils.GetResourceString("Win8NotificationTitle"))
        {
        }

        protected ToastDialog(string message, string title)
            : base(message, title)
        {
            TopMost = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            // Remind later closes with Ignore and Show now with OK; Remind later sits rightmost.
            AddButton(ResourceUtils.GetResourceString("Toast_RemindLater"), DialogResult.Ignore);
            AddButton(ResourceUtils.GetResourceString("Toast_ShowNow"), DialogResult.OK);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // WorkingArea leaves out the taskbar, so the toast does not cover it.
            Location = new Point(area.Right - Width, area.Bottom - Height);
        }
    }
}
