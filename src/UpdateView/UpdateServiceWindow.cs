/*
 * Implements the main update view as a user control. It holds a checkable list of updates, a
 * bottom row of Check, Download and Options buttons, a progress bar and a status line. Each button
 * calls straight into the presenter, which answers through this view's methods; the constructor
 * links both directions. Each list row keeps its UpdateInfo in Tag, which is how the ticked rows
 * become the download selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TELRAVIK.UpdateWizard.Common;
using TELRAVIK.UpdateWizard.UpdateEngine;
using TELRAVIK.UpdateWizard.UpdatePresentation;
using TELRAVIK.UpdateWizard.UpdateView.Dialogs;

namespace TELRAVIK.UpdateWizard.UpdateView
{
    public class UpdateServiceWindow : XtraUserControl, IUpdateServiceView
    {
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Bottom };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, AutoSize = true, Padding = new Padding(3) };

        public UpdateServiceWindow(IUpdateServicePresenter presenter)
        {
            Presenter = presenter;
            presenter.View = this;
            foreach (string column in new[] { "Column_Name", "Column_Version", "Column_Critical", "Column_Size" })
            {
                // The Name column is 300 pixels wide and the others 90.
                list.Columns.Add(ResourceUtils.GetResourceString(column), column == "Column_Name" ? 300 : 90);
            }
            AddButton("Button_Check", presenter.CheckForUpdatesPressed);
            AddButton("Button_Download", presenter.StartDownloading);
            AddButton("Button_Options", presenter.DisplayOptionsDialog);
            // Docked from the last added up, so the list fills what the others leave
            Controls.AddRange(new Control[] { list, buttons, progress, status });
        }

        public IMainWindowView ParentView { get; set; }
        public IUpdateServicePresenter Presenter { get; private set; }

        public List<UpdateInfo> CheckedUpdates
        {
            // Tag holds the UpdateInfo that ShowUpdates stored, so the ticked rows come back as
            // the same objects.
            get { return list.CheckedItems.Cast<ListViewItem>().Select(item => (UpdateInfo)item.Tag).ToList(); }
        }

        public void ShowUpdates(List<UpdateInfo> updates)
        {
            // Clearing first also drops the earlier ticks.
            list.Items.Clear();
            foreach (UpdateInfo update in updates)
            {
                // Size is rounded up to whole kilobytes with group separators: 1025 gives 2 KB,
                // and 0 gives 0 KB.
                list.Items.Add(new ListViewItem(new[] { update.Name, update.Version.ToString(),
                    update.Critical ? ResourceUtils.GetResourceString("Button_Yes") : String.Empty,
                    String.Format("{0:N0} KB", (update.Size + 1023) / 1024) }) { Tag = update });
            }
        }

        public void ShowStatus(string text)
        {
            status.Text = text;
        }

        // Called from the download's thread
        public void ShowProgress(int percent)
        {
            // BeginInvoke queues the update on the UI thread without waiting and needs the
            // control's handle to exist. ProgressBar rejects values outside its 0 to 100 range.
            BeginInvoke((Action)(() => progress.Value = percent));
        }

        public bool ShowOptionsDialog(IUpdateOptions options)
        {
            using (OptionsDialog dialog = new OptionsDialog(options))
            {
                return dialog.ShowDialog(this) == DialogResult.OK;
            }
        }

        public bool ConfirmCancelDownload()
        {
            // The null caption takes the default window title; only Yes allows the cancel.
            return AstMessageBox.Show(ResourceUtils.GetResourceString("CancelDownloadQuestion"), null, AstMessageBoxIcon.Question,
                AstMessageBoxButtons.YesNo, null, null, null, true, false) == DialogResult.Yes;
        }

        public void SaveWindowLayout()
        {
            // RestoreBounds gives the normal-state bounds, so a maximized window still saves its
            // unmaximized size and place.
            Presenter.SaveWindowLayout(ParentView.RestoreBounds, ParentView.WindowState == FormWindowState.Maximized);
        }

        private void AddButton(string name, Action click)
        {
            Button button = new Button { Text = ResourceUtils.GetResourceString(name), AutoSize = true };
            // The delegate drops the sender and event arguments, which the presenter methods don't
            // take.
            button.Click += delegate { click(); };
            buttons.Controls.Add(button);
        }
    }
}
