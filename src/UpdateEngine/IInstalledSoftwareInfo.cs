/*
 * Returns installed product names mapped to their installed versions.
 */
using System;
using System.Collections.Generic;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public interface IInstalledSoftwareInfo
    {
        Dictionary<string, Version> GetInstalledProducts();
    }
}
