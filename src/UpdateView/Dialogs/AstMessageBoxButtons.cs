/*
 * Button sets for Show; YesNoDefaultNo makes No the Enter default.
 */
namespace TELRAVIK.UpdateWizard.UpdateView.Dialogs
{
    public enum AstMessageBoxButtons
    {
        OK,
        YesNo,
        YesNoCancel,
        YesNoDefaultNo
    }
}
