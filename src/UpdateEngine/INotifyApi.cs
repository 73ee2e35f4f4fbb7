/*
 * Interface with no members, taken by NotifyManager's constructor.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface INotifyApi
    {
    }
}
