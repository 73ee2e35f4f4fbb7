/*
 * Filters a catalog of updates down to those that apply to the installed products and their
 * versions.
 */
using System;
using System.Collections.Generic;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IRulesEngineManager
    {
        List<UpdateInfo> GetApplicableUpdates(IEnumerable<UpdateInfo> catalog, Dictionary<string, Version> installed);
    }
}
