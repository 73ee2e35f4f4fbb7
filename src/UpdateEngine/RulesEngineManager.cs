/*
 * Chooses applicable updates by comparing each catalog entry with the installed version of its
 * product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class RulesEngineManager : IRulesEngineManager
    {
        public RulesEngineManager(IReport report, IRulesEngineApi rulesEngineApi)
        {
        }

        // An update applies when its product is installed at an older version
        public List<UpdateInfo> GetApplicableUpdates(IEnumerable<UpdateInfo> catalog, Dictionary<string, Version> installed)
        {
            // Installed 1.2 with catalog 1.3 keeps the update. An equal or newer installed
            // version, or a product that is not installed, drops it. A null Product makes
            // TryGetValue throw.
            return catalog.Where(u => installed.TryGetValue(u.Product, out Version version) && version < u.Version).ToList();
        }
    }
}
