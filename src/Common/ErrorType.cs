/*
 * Kinds of failure that UpdateServiceException carries, so callers can tell a proxy refusal from
 * other errors.
 */
namespace TELRAVIK.UpdateWizard.Common
{
    public enum ErrorType
    {
        InternalError,
        ProxyAuthenticationRequired,
        DownloadFailed
    }
}
