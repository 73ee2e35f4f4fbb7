/*
 * Static helpers that look up localized strings in the project resources and build fonts in the
 * system default family.
 */
using System.Drawing;
using TELRAVIK.UpdateWizard.UpdateServiceExe.Properties;

namespace TELRAVIK.UpdateWizard.Common
{
    public class ResourceUtils : IResourceUtils
    {
        public static string GetResourceString(string name)
        {
            // Returns null for an unknown name.
            return Resources.ResourceManager.GetString(name, Resources.Culture);
        }

        public static Font CreateFont(float size, FontStyle style)
        {
            // The caller owns the new Font and must dispose it.
            return new Font(SystemFonts.DefaultFont.FontFamily, size, style);
        }
    }
}
