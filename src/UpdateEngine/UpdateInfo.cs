/*
 * Immutable description of one update, read from the attributes of a catalog update element.
 */
using System;
using System.Xml.Linq;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class UpdateInfo
    {
        public UpdateInfo(XElement update)
        {
            // String casts give null for a missing attribute.
            Id = (string)update.Attribute("id");
            Name = (string)update.Attribute("name");
            Product = (string)update.Attribute("product");
            // Version.Parse throws when the version is missing or malformed, which fails the whole
            // catalog read.
            Version = Version.Parse((string)update.Attribute("version"));
            // The bool and long casts throw on a missing attribute; the bool cast accepts 'true',
            // 'false', '1' or '0'.
            Critical = (bool)update.Attribute("critical");
            File = (string)update.Attribute("file");
            Md5 = (string)update.Attribute("md5");
            // Expected byte count, which WebPipeline uses to scale download progress.
            Size = (long)update.Attribute("size");
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Product { get; private set; }
        public Version Version { get; private set; }
        public bool Critical { get; private set; }
        public string File { get; private set; }
        public string Md5 { get; private set; }
        public long Size { get; private set; }
    }
}
