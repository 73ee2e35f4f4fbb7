/*
 * Codes that Report.LogError writes into each report line to name where a failure arose.
 */
namespace TELRAVIK.UpdateWizard.Common
{
    public enum ErrorCode
    {
        InternalError,
        Internal_UpdateService,
        UI_Unhandled_Exception,
        UI_Unhandled_Thread,
        Check_Failed,
        Download_Failed
    }
}
