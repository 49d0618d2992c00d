/*
 * Builds the outline of an onboarding callout box with an arrow tip, for a multi-binding. Convert
 * reads the step, two target controls, a parent control and the box height, then picks a builder.
 * Each builder fills a WPF path-markup pattern with coordinates and parses the result into a
 * Geometry. The tip sits on the top edge for three steps and on the bottom edge for the
 * backup-selection step. Only the tip's horizontal position depends on the controls.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ARPTray.ViewModel;

namespace ARPTray.DataBindings
{
    public class ArrowPathConverter : IMultiValueConverter
    {
        /// <summary>
        /// Integer division puts the tip's base 15 either side of arrowMiddle, and the tip is 20
        /// tall.
        /// </summary>
        private const int ArrowWidth = 30;
        private const int ArrowHeight = 20;
        private const int ArrowShadowOffset = 5;

        private const int OnboardingWidth = 752;

        /// <summary>
        /// The path runs along the top edge to the tip and back, down the right side at 752 - 5 =
        /// 747, and along the bottom at height minus 20. With arrowMiddle 626 and height 200 it
        /// becomes M 0 20 H 611 L 626 0 L 641 20 H 747 V 180 H 0 Z.
        /// </summary>
        private const string ArrowUpGeometryPattern = "M 0 {0} H {1} L {2} 0 L {3} {4} H {5} V {6} H 0 Z";
        /// <summary>
        /// This is the same box with the tip below, dropping from height minus 20 to height minus 5
        /// at arrowMiddle.
        /// </summary>
        private const string ArrowDownGeometryPattern = "M 0 {0} H {1} V {2} H {3} L {4} {5} L {6} {7} H 0 Z";

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // The values must arrive in this order, each of the exact type it is cast to.
            var onboardingStep = (OnboardingStep)value[0];
            var suspProcControl = (FrameworkElement)value[1];
            var totalProcControl = (FrameworkElement)value[2];
            var parentControl = (FrameworkElement)value[3];
            var onboardingHeight = (double)value[4];

            switch (onboardingStep)
            {
                case OnboardingStep.MainStep:
                    return CalculateMainStepGeometry(onboardingHeight);
                case OnboardingStep.TotalProcessesStep:
                    return CalculateTotalProcessesStepGeometry(totalProcControl, parentControl, onboardingHeight);
                case OnboardingStep.SuspiciousProcessesStep:
                    return CalculateSuspiciousProcessesStepGeometry(suspProcControl, parentControl, onboardingHeight);
                case OnboardingStep.BackupSelectionStep:
                    return CalculateBackupSelectionStepGeometry(suspProcControl, totalProcControl, parentControl,
                        onboardingHeight);
                default:
                    return Geometry.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Geometry CalculateMainStepGeometry(double onboardingHeight)
        {
            var arrowMiddle = 626;

            return Geometry.Parse(string.Format(CultureInfo.InvariantCulture, ArrowUpGeometryPattern,
                ArrowHeight,
                arrowMiddle - ArrowWidth/2,
                arrowMiddle,
                arrowMiddle + ArrowWidth/2,
                ArrowHeight,
                OnboardingWidth - ArrowShadowOffset,
                (int) onboardingHeight - ArrowHeight));
        }

        private Geometry CalculateTotalProcessesStepGeometry(FrameworkElement totalProcControl,
            FrameworkElement parentControl, double onboardingHeight)
        {
            // Translating the origin gives the control's left edge in parent coordinates, and
            // adding half its ActualWidth centres the tip; for example, left 400 and width 120
            // give 460.
            var totalProcControlLeft =
                totalProcControl
                    .TranslatePoint(new Point(0, 0), parentControl)
                    .X;
            var arrowMiddle = totalProcControlLeft + totalProcControl.ActualWidth/2;

            // InvariantCulture keeps '.' as the decimal separator for the double arrowMiddle,
            // because path markup reads a comma as a separator between numbers.
            return Geometry.Parse(string.Format(CultureInfo.InvariantCulture, ArrowUpGeometryPattern,
                ArrowHeight,
                arrowMiddle - ArrowWidth/2,
                arrowMiddle,
                arrowMiddle + ArrowWidth/2,
                ArrowHeight,
                OnboardingWidth - ArrowShadowOffset,
                (int) onboardingHeight - ArrowHeight));
        }

        private Geometry CalculateSuspiciousProcessesStepGeometry(FrameworkElement suspProcControl,
            FrameworkElement parentControl, double onboardingHeight)
        {
            var suspProcControlLeft =
                suspProcControl
                    .TranslatePoint(new Point(0, 0), parentControl)
                    .X;
            var arrowMiddle = suspProcControlLeft + suspProcControl.ActualWidth/2;

            return Geometry.Parse(string.Format(CultureInfo.InvariantCulture, ArrowUpGeometryPattern,
                ArrowHeight,
                arrowMiddle - ArrowWidth/2,
                arrowMiddle,
                arrowMiddle + ArrowWidth/2,
                ArrowHeight,
                OnboardingWidth - ArrowShadowOffset,
                (int) onboardingHeight - ArrowHeight));
        }

        private Geometry CalculateBackupSelectionStepGeometry(FrameworkElement suspProcControl,
            FrameworkElement totalProcControl, FrameworkElement parentControl, double onboardingHeight)
        {
            // The tip goes halfway between the suspicious-processes control's right edge and the
            // total-processes control's left edge; for example, 300 and 340 give 320.
            var suspProcControlMaximumX = suspProcControl
                .TranslatePoint(new Point(0, 0), parentControl)
                .X + suspProcControl.ActualWidth;

            var totalProcControlLeftX = totalProcControl
                .TranslatePoint(new Point(0, 0), parentControl)
                .X;

            var arrowMiddle = (suspProcControlMaximumX + totalProcControlLeftX)/2;

            // The height is truncated to int first, so 200.7 puts the bottom edge at 180 and the
            // tip at 195.
            return Geometry.Parse(string.Format(CultureInfo.InvariantCulture, ArrowDownGeometryPattern,
                ArrowHeight,
                OnboardingWidth - ArrowShadowOffset,
                (int) onboardingHeight - ArrowHeight,
                arrowMiddle + ArrowWidth/2,
                arrowMiddle,
                (int) onboardingHeight - ArrowShadowOffset,
                arrowMiddle - ArrowWidth/2,
                (int) onboardingHeight - ArrowHeight));
        }
    }
}
