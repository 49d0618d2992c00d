/*
 * Scales a bar length to the share that size takes of the maximum, multiplied by the available
 * width. Small non-zero sizes get a floor.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ARPTray.DataBindings
{
    public class SizePercentageConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var actualSize = (int) value[0];
            var width = (double) value[1];
            var maximumValue = (int) value[2];
            var minimalForNonNullValues = (double) value[3];

            // In this case the result is a boxed int 0, not a double.
            if (maximumValue == 0)
            {
                // We do not divide by zero.
                return 0;
            }

            double percentage = actualSize/(double) maximumValue;

            // For example, size 1 of 1000 gives 0.001, which a minimum of 0.05 raises, so width
            // 200 gives 10; a size of 0 stays 0.
            if ((actualSize != 0) && (percentage < minimalForNonNullValues))
            {
                percentage = minimalForNonNullValues;
            }

            return percentage*width;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
