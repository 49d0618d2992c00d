/*
 * Gives the ulong size's share of the maximum multiplied by the width, with no minimum share; for
 * example, 512 of 2048 at width 100 gives 25.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ARPTray.DataBindings
{
    public class SizePercentageUlongConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var actualSize = (ulong) value[0];
            var width = (double) value[1];
            var maximumValue = (ulong) value[2];

            // A zero maximum gives a boxed int 0 instead of dividing.
            if (maximumValue == 0)
            {
                // We do not divide by zero.
                return 0;
            }

            var percentage = actualSize/(double) maximumValue;
            return percentage*width;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
