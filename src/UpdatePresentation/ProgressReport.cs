/*
 * Relays a percentage to the presenter, which passes it to its view; set Presenter before use.
 */
namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    public class ProgressReport
    {
        public IUpdateServicePresenter Presenter { get; set; }

        public void ReportProgress(int percent)
        {
            Presenter.ReportProgress(percent);
        }
    }
}
