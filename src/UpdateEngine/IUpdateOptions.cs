/*
 * User settings for automatic checks and window placement, held in memory until Save persists
 * them.
 */
using System.Drawing;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IUpdateOptions
    {
        bool AutoCheck { get; set; }
        int CheckIntervalDays { get; set; }
        Rectangle WindowBounds { get; set; }
        bool WindowMaximized { get; set; }
        void Save();
    }
}
