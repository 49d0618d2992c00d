/*
 * Numbers the tutorial's steps. None is zero, so an unset step defaults to it.
 */
namespace ARPTray.ViewModel
{
    public enum OnboardingStep
    {
        None = 0,
        MainStep = 1,
        TotalProcessesStep = 2,
        SuspiciousProcessesStep = 3,
        BackupSelectionStep = 4
    }
}
