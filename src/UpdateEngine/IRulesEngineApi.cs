/*
 * Interface with no members, taken by RulesEngineManager's constructor.
 */
namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IRulesEngineApi
    {
    }
}
