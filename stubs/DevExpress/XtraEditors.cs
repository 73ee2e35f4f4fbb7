// Stand-in for the DevExpress WinForms suite (no registry serves it): only the members the program calls.
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Unlike DevExpress's XtraForm, which can draw skins, this stub only applies
    /// AppearanceObject.DefaultFont.
    /// </summary>
    public class XtraForm : Form
    {
        public XtraForm()
        {
            if (AppearanceObject.DefaultFont != null)
            {
                Font = AppearanceObject.DefaultFont;
            }
        }
    }

    public class XtraUserControl : UserControl
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected override void OnLoad(System.EventArgs e)
        {
            if (Appearance.Options.UseBackColor)
            {
                BackColor = Appearance.BackColor;
            }
            base.OnLoad(e);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum CryptoServiceProvider { SHA1 }

    public static class ImagesComparer
    {
        public static CryptoServiceProvider CryptoServiceProvider { get; set; }
    }
}
