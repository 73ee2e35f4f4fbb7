/*
 * Builds a modal message dialog by hand: a caption, a message label that wraps at 420 pixels, an
 * optional bold header, a system icon and a row of buttons. Each button closes the dialog with its
 * own DialogResult. Subclasses reuse the protected constructor, Body and AddButton to add their
 * own controls and buttons. Show assembles a complete box, waits for the answer and disposes the
 * form.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public class AstMessageBox : XtraForm
    {
        /// <summary>
        /// Protected so subclasses can add controls under the message; it fills the space the
        /// bottom button row leaves.
        /// </summary>
        protected readonly FlowLayoutPanel Body = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };

        protected AstMessageBox(string text, string caption)
        {
            // A null caption falls back to the update window's title.
            Text = caption ?? ResourceUtils.GetResourceString("Control_UpdateServiceWindow");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // A height of 0 in MaximumSize means no height limit, so long text wraps and the
            // auto-sized form grows.
            Body.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(420, 0) });
            Controls.Add(Body);
            Controls.Add(buttons);
        }

        // Buttons are laid out right to left, in the order added
        protected void AddButton(string text, DialogResult result)
        {
            // Giving the button a DialogResult makes a click close the modal form with that
            // result.
            buttons.Controls.Add(new Button { Text = text, DialogResult = result, AutoSize = true });
        }

        public static DialogResult Show(string text, string caption, AstMessageBoxIcon icon, AstMessageBoxButtons buttons,
            string details, string linkText, string linkUrl, bool topMost, bool useHeader, IWin32Window owner = null)
        {
            using (AstMessageBox box = new AstMessageBox(text, caption) { TopMost = topMost })
            {
                // The icon's enum value indexes the three system icons, so Warning, Question and
                // Information must stay in this order.
                box.Controls.Add(new PictureBox
                {
                    Image = new[] { SystemIcons.Warning, SystemIcons.Question, SystemIcons.Information }[(int)icon].ToBitmap(),
                    Dock = DockStyle.Left,
                    Width = 52,
                    SizeMode = PictureBoxSizeMode.CenterImage
                });
                if (useHeader)
                {
                    Label header = new Label { Text = box.Text, AutoSize = true, Font = ResourceUtils.CreateFont(10F, FontStyle.Bold) };
                    box.Body.Controls.Add(header);
                    // Index 0 puts the header, which repeats the caption, above the message.
                    box.Body.Controls.SetChildIndex(header, 0);
                }
                DialogResult[] results = buttons == AstMessageBoxButtons.OK ? new[] { DialogResult.OK }
                    : buttons == AstMessageBoxButtons.YesNoCancel ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }
                    : new[] { DialogResult.Yes, DialogResult.No };
                // Added in reverse so the buttons read in results order from left to right. For
                // YesNoCancel, Cancel is added first and sits rightmost, and Yes is added last and
                // sits leftmost. Labels come from resources such as Button_Yes.
                foreach (DialogResult result in results.Reverse())
                {
                    box.AddButton(ResourceUtils.GetResourceString("Button_" + result), result);
                }
                // Enter presses the first button, or No where No is the default
                box.AcceptButton = (IButtonControl)box.buttons.Controls[buttons == AstMessageBoxButtons.YesNoDefaultNo ? 0 : results.Length - 1];
                return box.ShowDialog(owner);
            }
        }
    }
}
