/*
 * Interface with no members, taken by SerialNumberManager's constructor.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface ISerialNumberApiInterface
    {
    }
}
