/*
 * Implementation of ISerialNumberApiInterface, which has no members; it is passed to
 * SerialNumberManager.
 */
using TELRAVIK.UpdateWizard.Common;

namespace TELRAVIK.UpdateWizard.UpdateEngine
{
    public class SerialNumberApi : ISerialNumberApiInterface
    {
        public SerialNumberApi(IReport report)
        {
        }
    }
}
