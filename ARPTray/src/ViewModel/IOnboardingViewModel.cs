using ActiveProtectionClient.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public interface IOnboardingViewModel
    {
        RelayCommand SkipTutorialCommand { get; }
        RelayCommand NextStepTutorialCommand { get; }
        RelayCommand PrevStepTutorialCommand { get; }

        bool IsActive { get; }
        OnboardingStep CurrentStep { get; }
        uint TotalSteps { get; }

        /// <summary>
        /// A sample protection model the tutorial shows in place of the real one.
        /// </summary>
        IActiveProtectionViewModel ActiveProtection { get; }
    }
}
