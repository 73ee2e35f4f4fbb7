/*
 * Policy and licensing gates that decide whether the service runs and which updates may be
 * downloaded.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IUpdateServiceAccessMode
    {
        bool IsDisabled { get; }
        bool IsInformationalOnly { get; }
        bool IsCriticalOnly { get; }
        bool CanDownload(UpdateInfo update);
    }
}
