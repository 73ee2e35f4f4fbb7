/*
 * Interface with no members, passed to UpdateEngine's constructor; ResourceUtils implements it and
 * exposes its helpers as static methods.
 */
namespace TELRAVIK.UpdateWizard.Common
{
    public interface IResourceUtils
    {
    }
}
