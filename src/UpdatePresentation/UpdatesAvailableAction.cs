/*
 * Choices returned from toasts; the starter acts on ShowUpdatesNow and RemindMeLater.
 */
namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public enum UpdatesAvailableAction
    {
        None,
        ShowUpdatesNow,
        RemindMeLater,
        Closed,
        NotificationFailed,
        UseToastDisplay
    }
}
