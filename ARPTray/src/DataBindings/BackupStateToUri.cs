/*
 * Turns a BackupState into a new view object for a WPF binding, choosing one of five views by
 * state; only the forward direction works.
 */
using System;
using BackupClient;
using System.Globalization;
using System.Windows.Data;
using ARPTray.View;

namespace ARPTray.DataBindings
{
    public class BackupStateToUri : IValueConverter
    {
        public object Convert(
            Object value, Type targetType, Object parameter, CultureInfo culture
        )
        {
            // Null or any non-BackupState value skips the switch and reaches the throw below.
            if (value is BackupState state) {
                switch (state) {
                    case BackupState.Progress:
                        // Each conversion builds a fresh view instance, so every re-evaluation of
                        // the binding produces a new control.
                        return new MainWindowBackupProgress();
                    case BackupState.Completed:
                        return new MainWindowBackupCompleted();
                    case BackupState.CompletedEmpty:
                        return new MainWindowBackupCompletedEmpty();
                    case BackupState.Loading:
                        return new MainWindowBackupLoading();
                    default:
                        // Any state not listed above, including values added later, shows the
                        // empty view.
                        return new MainWindowBackupEmpty();
                }
            }

            throw new TypeAccessException();
        }

        public object ConvertBack(
            object value, Type targetType, object parameter, CultureInfo culture
        )
        {
            // Only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
