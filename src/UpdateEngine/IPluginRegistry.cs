/*
 * Interface with no members, taken by the PluginManager and UpdateEngine constructors.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IPluginRegistry
    {
    }
}
