using System.Globalization;
using System.Linq;

namespace TELRAVIK.UpdateWizard.Common
{
    public static class LocaleUtils
    {
        private static readonly string[] SupportedLocales = { "en" };

        // The user's UI language when the service has its strings, else English.
        public static string GetSupportedUserLocaleString()
        {
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return SupportedLocales.Contains(language) ? language : SupportedLocales[0];
        }
    }
}
