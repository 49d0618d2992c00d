/*
 * Turns a process status into its localized label from the resources, for display through a
 * binding.
 */
using System;
using System.Globalization;
using ActiveProtectionClient.ViewModel;
using ARPTray.Properties;

namespace ARPTray.DataBindings
{
    internal class ProcessStateConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Null or any other type gives null, and a status outside the three handled values
            // throws.
            if (!(value is ProcessStatus processStatus))
            {
                return null;
            }

            switch (processStatus)
            {
                case ProcessStatus.Trusted:
                    return Resources.ProcessStateTrusted;
                case ProcessStatus.Blocked:
                    return Resources.ProcessStateBlocked;
                case ProcessStatus.Suspicious:
                    return Resources.ProcessStateSuspicious;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Back conversion always yields null, whatever the input.
            return null;
        }
    }
}
