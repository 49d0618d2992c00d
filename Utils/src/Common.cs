/*
 * Returns the Windows locale identifier of the current UI culture.
 */
using System.Globalization;

namespace Utils
{
    public static class Common
    {
        public static int GetCurrentLanguageId()
        {
            return CultureInfo.CurrentUICulture.LCID;
        }
    }
}
