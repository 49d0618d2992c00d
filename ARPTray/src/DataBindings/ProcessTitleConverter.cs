/*
 * Builds a process title from the text that _pathToFileNameConverter returns for value[0]. When a
 * suspicious entry holds several process ids, it appends their count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using ActiveProtectionClient.ViewModel;

namespace ARPTray.DataBindings
{
    internal class ProcessTitleConverter : IMultiValueConverter
    {
        private PathToFileNameConverter _pathToFileNameConverter = new PathToFileNameConverter();

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value[1] that is not a List<uint> becomes null and only suppresses the suffix, but
            // value[2] must be a ProcessStatus.
            var processIds = value[1] as List<uint>;
            var processStatus = (ProcessStatus) value[2];

            var convertedName = (string) _pathToFileNameConverter.Convert(value[0], typeof (string), parameter, culture);

            // For example, a suspicious entry with three ids gets " (3)" appended, while one id or
            // another status gives the bare name.
            if (processIds != null && processIds.Count > 1 &&
                processStatus == ProcessStatus.Suspicious)
            {
                convertedName += string.Format(" ({0})", processIds.Count);
            }

            return convertedName;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
