/*
 * Runs the onboarding tutorial as a small state machine: IsActive says whether the tutorial shows,
 * and CurrentStep says which page is current. Both start from the saved OnboardingSkipped setting,
 * so after a skip every new instance starts inactive at None. Next and previous move one step at a
 * time between MainStep and BackupSelectionStep, and skip ends the tutorial and saves that choice.
 */
using ActiveProtectionClient.ViewModel;
using ARPTray.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ARPTray.ViewModel
{
    public class OnboardingViewModel : ViewModelBase, IOnboardingViewModel
    {
        private readonly IMainWindowNavigationService _navigationService;

        private RelayCommand _skipTutorialCommand;
        private RelayCommand _nextStepTutorialCommand;
        private RelayCommand _prevStepTutorialCommand;

        /// <summary>
        /// Read once when the object is built; a later change to the setting reaches only instances
        /// created afterwards.
        /// </summary>
        private bool _isActive = !Properties.Settings.Default.OnboardingSkipped;
        private OnboardingStep _currentStep = Properties.Settings.Default.OnboardingSkipped ? OnboardingStep.None : OnboardingStep.MainStep;

        public IActiveProtectionViewModel ActiveProtection { get; } = new OnboardingActiveProtectionViewModel();

        public OnboardingViewModel(IMainWindowNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public RelayCommand SkipTutorialCommand
        {
            get
            {
                return _skipTutorialCommand ?? (_skipTutorialCommand = new RelayCommand(() =>
                {
                    IsActive = false;
                    CurrentStep = OnboardingStep.None;

                    Properties.Settings.Default.OnboardingSkipped = true;
                    // Save writes the user settings out; without it the skip would be forgotten
                    // when the application exits.
                    Properties.Settings.Default.Save();
                }));
            }
        }

        public RelayCommand NextStepTutorialCommand
        {
            get
            {
                return _nextStepTutorialCommand ?? (_nextStepTutorialCommand = new RelayCommand(() =>
                {
                    // Clamped at BackupSelectionStep, so extra presses on the last page do
                    // nothing; ++ moves to the next numeric value, so the steps need consecutive
                    // numbers.
                    if (CurrentStep < OnboardingStep.BackupSelectionStep)
                        ++CurrentStep;
                }));
            }
        }

        public RelayCommand PrevStepTutorialCommand
        {
            get
            {
                return _prevStepTutorialCommand ?? (_prevStepTutorialCommand = new RelayCommand(() =>
                {
                    // Clamped at MainStep, so going back cannot leave the tutorial.
                    if (CurrentStep > OnboardingStep.MainStep)
                        --CurrentStep;
                }));
            }
        }

        public bool IsActive
        {
            get { return _isActive; }

            private set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        public OnboardingStep CurrentStep
        {
            get { return _currentStep; }

            private set
            {
                if (_currentStep != value)
                {
                    _currentStep = value;
                    RaisePropertyChanged(() => CurrentStep);
                }
            }
        }

        /// <summary>
        /// This is the numeric value of the last step, not a count of enum members. It matches the
        /// page count only while MainStep is 1 and the steps are numbered consecutively.
        /// </summary>
        public uint TotalSteps => (uint)OnboardingStep.BackupSelectionStep;
    }
}
