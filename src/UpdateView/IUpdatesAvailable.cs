/*
 * Toast contract: shows a titled message and returns the user's choice.
 */
using TELRAVIK.UpdateWizard.UpdatePresentation;

namespace TELRAVIK.UpdateWizard.UpdateView
{
    public interface IUpdatesAvailable
    {
        UpdatesAvailableAction Show(string title, string message);
    }
}
