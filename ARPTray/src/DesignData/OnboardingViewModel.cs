/*
 * Reports onboarding as inactive and fixed on the main step of four, with null navigation
 * commands. ActiveProtection is built once per instance from OnboardingActiveProtectionViewModel.
 */
using ActiveProtectionClient.ViewModel;
using ARPTray.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.DesignData
{
    public class OnboardingViewModel : ViewModelBase, IOnboardingViewModel
    {

        #region Commands

        public RelayCommand SkipTutorialCommand => null;
        public RelayCommand NextStepTutorialCommand => null;
        public RelayCommand PrevStepTutorialCommand => null;

        #endregion

        public bool IsActive { get { return false; } }

        public OnboardingStep CurrentStep { get { return OnboardingStep.MainStep; } }

        /// <summary>
        /// Fixed at 4 whatever CurrentStep returns.
        /// </summary>
        public uint TotalSteps { get { return 4; } }

        public IActiveProtectionViewModel ActiveProtection { get; } = new OnboardingActiveProtectionViewModel();
    }
}
