using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace ARPTray.DataBindings
{
    /// <summary>
    /// Shows a full path as its file name, for example "word.exe" for a process path.
    /// </summary>
    internal class PathToFileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Path.GetFileName(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
