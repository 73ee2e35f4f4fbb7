/*
 * Loads check and window settings from per-user registry values once, in the constructor, and
 * exposes them as plain properties. All four are written back only when Save is called.
 */
using System;
using System.Drawing;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateOptions : IUpdateOptions
    {
        private const int DefaultCheckIntervalDays = 7;
        private readonly IUpdateConfig config;
        /// <summary>
        /// Formats rectangles as invariant 'x, y, width, height' text, used both to read and to
        /// save.
        /// </summary>
        private readonly RectangleConverter converter = new RectangleConverter();

        public UpdateOptions(IUpdateConfig config)
        {
            this.config = config;
            // Only a stored 1 turns automatic checks on; a missing value means off.
            AutoCheck = 1.Equals(config.GetUserValue("AutoCheck"));
            // Defaults to 7 when missing; a stored value that is not an int throws
            // InvalidCastException.
            CheckIntervalDays = (int)(config.GetUserValue("CheckIntervalDays") ?? DefaultCheckIntervalDays);
            // Nothing saved leaves the bounds empty, and the window keeps its designed size
            string bounds = config.GetUserValue("WindowBounds") as string;
            WindowBounds = bounds == null ? Rectangle.Empty : (Rectangle)converter.ConvertFromInvariantString(bounds);
            WindowMaximized = 1.Equals(config.GetUserValue("WindowMaximized"));
        }

        public bool AutoCheck { get; set; }
        public int CheckIntervalDays { get; set; }
        public Rectangle WindowBounds { get; set; }
        public bool WindowMaximized { get; set; }

        public void Save()
        {
            // Booleans are stored as 1 or 0 to match the 1.Equals checks on load.
            config.SetUserValue("AutoCheck", Convert.ToInt32(AutoCheck));
            config.SetUserValue("CheckIntervalDays", CheckIntervalDays);
            // Empty bounds save as '0, 0, 0, 0', which loads back as Rectangle.Empty.
            config.SetUserValue("WindowBounds", converter.ConvertToInvariantString(WindowBounds));
            config.SetUserValue("WindowMaximized", Convert.ToInt32(WindowMaximized));
        }
    }
}
