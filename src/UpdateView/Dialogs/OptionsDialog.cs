/*
 * Lets the user edit automatic checking and the check interval. The values are written into the
 * given options only when the dialog closes with OK; saving is left to the caller.
 */
using System.Windows.Forms;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;

namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public class OptionsDialog : AstMessageBox
    {
        private readonly IUpdateOptions options;
        private readonly CheckBox autoCheck = new CheckBox { AutoSize = true };
        private readonly NumericUpDown interval = new NumericUpDown { Minimum = 1, Maximum = 90 };

        public OptionsDialog(IUpdateOptions options)
            : base(ResourceUtils.GetResourceString("Options_Interval"), ResourceUtils.GetResourceString("Button_Options"))
        {
            this.options = options;
            autoCheck.Text = ResourceUtils.GetResourceString("Options_AutoCheck");
            autoCheck.Checked = options.AutoCheck;
            // NumericUpDown throws on a value outside its 1 to 90 range, so CheckIntervalDays must
            // already lie in that range.
            interval.Value = options.CheckIntervalDays;
            Body.Controls.Add(interval);
            Body.Controls.Add(autoCheck);
            // Moves the checkbox above the interval label and box.
            Body.Controls.SetChildIndex(autoCheck, 0);
            AddButton(ResourceUtils.GetResourceString("Button_Cancel"), DialogResult.Cancel);
            // Cancel is added first, so it sits rightmost with OK to its left.
            AddButton(ResourceUtils.GetResourceString("Button_OK"), DialogResult.OK);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancel or closing the window leaves the options untouched.
            if (DialogResult == DialogResult.OK)
            {
                options.AutoCheck = autoCheck.Checked;
                options.CheckIntervalDays = (int)interval.Value;
            }
            base.OnFormClosed(e);
        }
    }
}
