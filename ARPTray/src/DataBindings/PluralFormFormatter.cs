/*
 * Picks one of three format strings by the plural category of a count in the current UI language,
 * then fills it. The multi-binding supplies the count, then the one, few and many strings, then
 * optional extra arguments. The count stays {0} in every string. GetPluralForm holds a rule per
 * language, plus a default for languages it does not list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Data;

namespace ARPTray.DataBindings
{
    public class PluralFormFormatter : IMultiValueConverter
    {
        private enum PluralForm
        {
            One,
            Few,
            Many
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than four values means a format string is missing, so the call throws.
            if (values.Length < 4)
            {
                throw new ArgumentOutOfRangeException(
                    $"Plural form converter should take at least 4 arguments but has {values.Length}");
            }

            if (values[0].GetType() != typeof(int))
            {
                // return null if it is the first transition from empty binding
                return null;
            }
                
            var number = (int) values[0];
            var oneFootnote = (string) values[1];
            var fewFootnote = (string) values[2];
            var manyFootnote = (string) values[3];
            // Values after the footnotes fill {1} and on, e.g. the folder count of the protected
            // files line.
            var args = new[] { values[0] }.Concat(values.Skip(4)).ToArray();

            // The language comes from the thread's current UI culture, not from the culture
            // argument the binding passes in.
            switch (GetPluralForm(number, Thread.CurrentThread.CurrentUICulture))
            {
                case PluralForm.One:
                    return string.Format(oneFootnote, args);
                case PluralForm.Few:
                    return string.Format(fewFootnote, args);
                case PluralForm.Many:
                    return string.Format(manyFootnote, args);
                default:
                    // shouldn't get here
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static PluralForm GetPluralForm(int number, CultureInfo culture)
        {
            // Only the ru, pl, sl and cs rules can return Many; the fr, ja and default rules never
            // do, so their many string goes unused.
            switch (culture.TwoLetterISOLanguageName)
            {
                case "ru":
                    // This rule looks at the last two digits. 1, 21 and 101 are One, but 11 and
                    // 111 are Many. 2-4 and 22-24 are Few, but 12-14 are Many. 0, 5-20 and 25 are
                    // Many.
                    if ((number%10 == 1) && (number%100 != 11))
                    {
                        return PluralForm.One;
                    }

                    if ((number%10 >= 2) && (number%10 <= 4))
                    {
                        if ((number%100 < 10) || (number%100 > 20))
                        {
                            return PluralForm.Few;
                        }
                    }

                    return PluralForm.Many;
                case "pl":
                    // Only exactly 1 is One, so 21 is Many here, while 22 is Few and both 12 and
                    // 112 are Many.
                    if (number == 1)
                    {
                        return PluralForm.One;
                    }

                    if ((number%10 >= 2) && (number%10 <= 4))
                    {
                        if ((number%100 < 10) || (number%100 > 20))
                        {
                            return PluralForm.Few;
                        }
                    }

                    return PluralForm.Many;
                case "sl":
                    if (number == 1)
                    {
                        return PluralForm.One;
                    }

                    // Unlike pl, only 2 to 4 themselves are Few, so 22 and 102 are Many.
                    if ((number >= 2) && (number <= 4))
                    {
                        return PluralForm.Few;
                    }

                    return PluralForm.Many;
                case "cs":
                    // Only 1 is One and 2 to 4 are Few, so 101 and 102 are Many.
                    if (number == 1)
                    {
                        return PluralForm.One;
                    }

                    if ((number >= 2) && (number <= 4))
                    {
                        return PluralForm.Few;
                    }

                    return PluralForm.Many;
                case "fr":
                    // Both 0 and 1 take the one string, and every value from 2 up is Few.
                    if (number < 2)
                    {
                        return PluralForm.One;
                    }

                    return PluralForm.Few;
                case "ja":
                    return PluralForm.One;
                default:
                    // For any other language, 1 is One and every other value, including 0, is Few.
                    if (number == 1)
                    {
                        return PluralForm.One;
                    }

                    return PluralForm.Few;
            }
        }
    }
}
