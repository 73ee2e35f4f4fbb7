/*
 * Adds a checkbox under the toast's message; callers read its state after the toast closes to
 * decide whether failure alerts continue.
 */
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public class ToastErrorDialog : ToastDialog
    {
        /// <summary>
        /// Ticked by default, so alerts continue unless the user clears it.
        /// </summary>
        private readonly CheckBox continueAlerting = new CheckBox { Checked = true, AutoSize = true };

        public ToastErrorDialog(string message, string title)
            : base(message, title)
        {
            continueAlerting.Text = ResourceUtils.GetResourceString("Toast_ContinueAlerting");
            Body.Controls.Add(continueAlerting);
        }

        public bool ContinueAlerting
        {
            get { return continueAlerting.Checked; }
        }
    }
}
