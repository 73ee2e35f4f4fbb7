namespace TELRAVIK.UpdateWizard.UpdatePresentation
{
    /// <summary>
    /// Hands the engine's download progress to the presenter.
    /// </summary>
    public class ProgressReport
    {
        public IUpdateServicePresenter Presenter { get; set; }

        public void ReportProgress(int percent)
        {
            Presenter.ReportProgress(percent);
        }
    }
}
