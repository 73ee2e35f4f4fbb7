/*
 * Interface with no members, taken by UpdateEngine's constructor.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface ISerialNumberManager
    {
    }
}
