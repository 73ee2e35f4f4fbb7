/*
 * Startup entry: once View is set, StartUpdateService decides what one launch does.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public interface IUpdateServiceStarterPresenter
    {
        IUpdateServiceStarterView View { get; set; }
        void StartUpdateService(ICommandLine line, SingleInstance singleInstance);
    }
}
