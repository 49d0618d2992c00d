/*
 * Chains converters in list order so that one binding can run several conversions. Each step's
 * result becomes a one-element array for the next step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ARPTray.DataBindings
{
    public class MultiValueConverterGroup : List<object>, IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A multi-value converter receives the whole array, while a single-value converter
            // receives only its first element. An empty list returns value[0], and any entry of
            // another type throws.
            return this.Aggregate(value, (current, converter) =>
            {
                switch (converter)
                {
                    case IMultiValueConverter multiValueConverter:
                        return new[] { multiValueConverter.Convert(current, targetType, parameter, culture) };
                    case IValueConverter valueConverter:
                        return new[] { valueConverter.Convert(current[0], targetType, parameter, culture) };
                }

                throw new ArgumentOutOfRangeException();
            })[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
