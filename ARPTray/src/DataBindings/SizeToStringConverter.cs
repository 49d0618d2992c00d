/*
 * Formats a byte count as a number with a localized unit label, using 1024-based steps from bytes
 * up to terabytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using ARPTray.Properties;

namespace ARPTray.DataBindings
{
    public class SizeToStringConverter : IValueConverter
    {
        /// <summary>
        /// The UL suffix makes this product use ulong arithmetic, because 1024 to the fourth power
        /// does not fit in an int while the smaller constants do.
        /// </summary>
        private const ulong Tb = 1024UL*1024*1024*1024;
        private const ulong Gb = 1024*1024*1024;
        private const ulong Mb = 1024*1024;
        private const ulong Kb = 1024;
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The value must be a boxed ulong; unboxing any other numeric type throws
            // InvalidCastException.
            var size = (ulong)value;
            const int maximumFraction = 2;

            // The checks run from the largest unit down, so each size uses the biggest unit it
            // reaches, rounded to at most two decimals.
            if (size >= Tb)
            {
                // Example: 1,649,267,441,664 bytes gives "1.5" with the TB label; the number is
                // printed in the current culture.
                return $"{System.Math.Round(size/(double)Tb, maximumFraction)} {Resources.SizeConverterTb}";
            }

            if (size >= Gb)
            {
                return $"{System.Math.Round(size/(double)Gb, maximumFraction)} {Resources.SizeConverterGb}";
            }

            if (size >= Mb)
            {
                return $"{System.Math.Round(size/(double)Mb, maximumFraction)} {Resources.SizeConverterMb}";
            }

            if (size >= Kb)
            {
                return $"{System.Math.Round(size/(double)Kb, maximumFraction)} {Resources.SizeConverterKb}";
            }

            // Below 1024 the raw count is shown, so 1023 appears with the bytes label, whereas
            // 1536 gives 1.5 with the KB label.
            return $"{size} {Resources.SizeConverterBytes}";
        }

        [SuppressMessage("ReSharper", "NotImplementedExceptionThrown")]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
