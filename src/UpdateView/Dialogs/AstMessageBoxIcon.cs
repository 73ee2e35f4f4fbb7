/*
 * Indexes Show's system icon array, so this order must match it.
 */
namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public enum AstMessageBoxIcon
    {
        Warning,
        Question,
        Information
    }
}
