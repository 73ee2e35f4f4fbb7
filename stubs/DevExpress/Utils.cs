// Stand-in for the DevExpress WinForms suite (no registry serves it): only the members the program calls.
using System.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        public static Font DefaultFont { get; set; }
        public Color BackColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
    }
}
