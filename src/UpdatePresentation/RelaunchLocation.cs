/*
 * Places the main window can open at, passed on at launch.
 */
namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public enum RelaunchLocation
    {
        Preferences
    }
}
