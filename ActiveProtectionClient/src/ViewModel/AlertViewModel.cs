/*
 * Backs the UI for one suspicious-process alert: it exposes the ProcessAlert's fields, polls the
 * service for affected files and restore status, and sends the user's decision back. The
 * constructor starts a background loop that loads the 32x32 icon, then fetches files and status
 * once per second and applies them on the UI thread through the dispatcher. Deleting the alert,
 * like Cleanup, cancels the shared token, which ends polling. IsAlertDeleted and
 * IsResolveInProgress gate the commands.
 */
namespace ActiveProtectionClient.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Media.Imaging;
	using ActiveProtectionClient.REST;
	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.CommandWpf;
	using GalaSoft.MvvmLight.Ioc;
	using NLog;
	using ActiveProtectionClient.Service;

	public class AlertViewModel : ViewModelBase, IAlertViewModel
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private const int PolingTimeout = 1000;

		private readonly IActiveProtectionService _client;
		private readonly HttpClient _iconClient;
		private readonly ProcessAlert _alertInfo;
		/// <summary>
		/// Shared by the polling loop and every service call made here.
		/// </summary>
		private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();
		private BitmapImage _bitmapSrc;
		private ObservableCollection<AffectedFileViewModel> _affectedFiles;
		private int _succesfullyRecoveredCount;
		private AlertState _state;
		private RecoveryStatus _restoreStatus;
		private bool _rememberChoice;
		private bool _isAlertDeleted;
		private bool _isResolveInProgress;
		private RelayCommand _blockCommand;
		private RelayCommand _trustCommand;
		private RelayCommand _recoverCommand;
		private RelayCommand _dontRecoverCommand;
		private RelayCommand _closeCommand;
		private RelayCommand _whiteListCommand;
		private RelayCommand _okCommand;

		public AlertViewModel(IActiveProtectionService client, ProcessAlert alertInfo)
		{
			_client = client;
			_alertInfo = alertInfo;
			// Remembering the choice turns Block into TerminateAndBlackList and Trust into
			// AllowAndWhiteList. It starts on only for an iterant alert that is not an injection.
			RememberChoice = alertInfo.Iterant && !alertInfo.IsInjection;

			_iconClient = new HttpClient();

			Task.Factory.StartNew(() => AlertStatusPollingTask(_cancellationToken.Token),
				_cancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		public override void Cleanup()
		{
			_cancellationToken.Cancel();
			_iconClient.Dispose();
			base.Cleanup();
		}

		private async Task InitIcon(CancellationToken token)
		{
			try
			{
				string iconUrl = null;
				// Dispatcher.Invoke blocks until the lambda has run, so iconUrl is set before the
				// check below. A missing IconUrls or Size32 leaves it null.
				Application.Current.Dispatcher.Invoke(() =>
				{
					iconUrl = _alertInfo?.IconUrls?.Size32;
				});

				if (iconUrl != null)
				{
					using (var streamSource = await _iconClient.GetStreamAsync(iconUrl))
					{
						// BitmapImage must be created on the UI thread; OnLoad caching reads the whole
						// stream during EndInit, which throws when it cannot decode it, so the stream
						// can be closed afterwards and Icon is set only for a decoded image.
						Application.Current.Dispatcher.Invoke(() =>
						{
							var src = new BitmapImage();
							src.DecodeFailed += (sender, args) => Icon = null;
							src.DownloadFailed += (sender, args) => Icon = null;
							src.DownloadCompleted += (sender, args) => Icon = src;
							src.BeginInit();
							src.StreamSource = streamSource;
							src.CacheOption = BitmapCacheOption.OnLoad;
							src.EndInit();
							Icon = src;
						});
					}
				}
			}
			catch (TaskCanceledException tce)
			{
				Logger.Debug($"Init icon task canceled: {tce.Message}");
			}
			catch (Exception e)
			{
				// Any failure is only logged, and the alert stays without an icon; polling still
				// starts because this method never throws.
				Logger.Debug($"Init icon task throw: {e.Message}");
			}
		}

		private async Task AlertStatusPollingTask(CancellationToken token)
		{
			await InitIcon(token);

			while (!token.IsCancellationRequested)
			{
				try
				{
					// Files are fetched and applied before the restore status, so
					// SuccesfullyRecoveredCount is current when a Finished status is turned into a
					// result below.
					var files = await _client.GetAffectedFiles(Id, token);
					Application.Current.Dispatcher.Invoke(() => UpdateAffectedFiles(files));

					var restoreStatus = await _client.GetRestoreStatus(Id, token);
					Application.Current.Dispatcher.Invoke(() =>
					{
						switch (restoreStatus)
						{
							case RestoreOperationStatus.NotStarted:
								RestoreState = RecoveryStatus.NotStarted;
								break;
							case RestoreOperationStatus.InProgress:
								RestoreState = RecoveryStatus.InProgress;
								break;
							case RestoreOperationStatus.Finished:
								// Example: with 3 files, 3 succeeded gives Succeded, 0 gives
								// Failed and 1 gives PartiallySucceded. With no files, 0 equals 0,
								// so the result is Succeded.
								RestoreState = SuccesfullyRecoveredCount == AffectedFiles.Count
									? RecoveryStatus.Succeded
									: SuccesfullyRecoveredCount == 0 ? RecoveryStatus.Failed : RecoveryStatus.PartiallySucceded;
								break;
						}

					});

					// A cancellation during the delay throws a TaskCanceledException carrying this
					// token, and the catch turns that into a loop exit.
					await Task.Delay(PolingTimeout, token);
				}
				catch (Exception e)
				{
					// Only a TaskCanceledException tied to this alert's token ends the loop. Any
					// other error, including a cancellation from another token, is logged and the
					// loop continues.
					if (!(e is TaskCanceledException) || ((TaskCanceledException)e).CancellationToken != token)
					{
						Logger.Debug($"Alert polling task throw: {e.Message}");
					}
					else
					{
						Logger.Debug($"Alert polling task canceled: {e.Message}");
						break;
					}
				}
			}
		}

		public int Id => _alertInfo.Id;
		public string Path => _alertInfo.Path;
		public string Vendor => _alertInfo.Vendor;
		public bool Iterant => _alertInfo.Iterant;
		public bool IsCritical => _alertInfo.IsCritical;
		public bool IsInjection => _alertInfo.IsInjection;


		public bool IsInterpreter => _alertInfo.IsInterpreter;
		public bool CanBeBlackListed => _alertInfo.CanBeBlackListed;

		public BitmapImage Icon
		{
			get { return _bitmapSrc; }

			private set
			{
				if (_bitmapSrc == value)
					return;
				_bitmapSrc = value;
				RaisePropertyChanged(() => Icon);
			}
		}

		public ObservableCollection<AffectedFileViewModel> AffectedFiles => _affectedFiles ?? (_affectedFiles = new ObservableCollection<AffectedFileViewModel>());

		private void UpdateAffectedFiles(IEnumerable<AffectedFile> data)
		{
			// A null list from the service empties the collection; the recovered count is left as
			// it was.
			if (data == null)
			{
				AffectedFiles.Clear();
				return;
			}

			// Removals are gathered first because removing from an ObservableCollection while
			// enumerating it throws.
			var deleted = new Collection<AffectedFileViewModel>();
			foreach (var file in AffectedFiles)
			{
				// Files match by exact, case-sensitive path. If the new data repeats a path, the
				// first entry's status wins.
				var newFound = data.Where(newFile => newFile.Path == file.Path).ToList();
				if (newFound.Any())
					file.Status = newFound.First().Status;
				else
					deleted.Add(file);
			}

			foreach (var file in deleted)
			{
				Logger.Debug($"Update deleted {file.Path}");
				AffectedFiles.Remove(file);
			}

			// The Where is evaluated lazily while items are being added, so a path repeated in
			// data is added once: the second copy already finds the first in AffectedFiles.
			foreach (var file in data.Where(file => AffectedFiles.All(existringFile => existringFile.Path != file.Path)))
			{
				Logger.Debug($"Update added blacklist {file.Path}");
				AffectedFiles.Add(new AffectedFileViewModel(file));
			}

			SuccesfullyRecoveredCount = AffectedFiles.Count(file => file.Status == ActiveProtectionClient.REST.RestoreStatus.Succeeded);
		}

	    public int SuccesfullyRecoveredCount
		{
			get { return _succesfullyRecoveredCount; }
			private set { Set(ref _succesfullyRecoveredCount, value); }
		}
	    public AlertState State
		{
			get { return _state; }
			private set { Set(ref _state, value); }
		}
	    public RecoveryStatus RestoreState
		{
			get { return _restoreStatus; }
			private set
			{
				// Set returns true only when the value changed. Reaching any of the three finished
				// outcomes moves State to Recovered, while NotStarted and InProgress leave State
				// unchanged.
				if (Set(ref _restoreStatus, value))
				{
					if (value == RecoveryStatus.Succeded ||
						value == RecoveryStatus.PartiallySucceded ||
						value == RecoveryStatus.Failed)
					{
						State = AlertState.Recovered;
					}
				}
			}
		}

		public bool RememberChoice
		{
			get { return _rememberChoice; }
			set { Set(ref _rememberChoice, value); }
		}

		public bool IsAlertDeleted
		{
			get { return _isAlertDeleted; }
			set
			{
				if (Set(ref _isAlertDeleted, value))
				{
					BlockCommand.RaiseCanExecuteChanged();
					TrustCommand.RaiseCanExecuteChanged();
					RecoverCommand.RaiseCanExecuteChanged();
					DontRecoverCommand.RaiseCanExecuteChanged();
					CloseCommand.RaiseCanExecuteChanged();
					OkCommand.RaiseCanExecuteChanged();
				}
			}
		}

		private bool IsResolveInProgress
		{
			get { return _isResolveInProgress; }
			set
			{
				if (Set(ref _isResolveInProgress, value))
				{
					BlockCommand.RaiseCanExecuteChanged();
					TrustCommand.RaiseCanExecuteChanged();
					RecoverCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public RelayCommand BlockCommand => _blockCommand ?? (_blockCommand = new RelayCommand(async () =>
		{
			// The body repeats the CanExecute test, so a second call while a request is pending
			// does nothing.
			if (IsAlertDeleted || IsResolveInProgress)
				return;
			IsResolveInProgress = true;
			var resolution = RememberChoice ? AlertActionType.TerminateAndBlackList : AlertActionType.TerminateOnce;
			try
			{
				// State becomes Blocked only when the service returns true. IsResolveInProgress is
				// reset whether the call succeeds, returns false or throws, because the catch
				// swallows the error.
				if (await _client.ResolveAlert(Id, resolution, _cancellationToken.Token))
					State = AlertState.Blocked;
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to Block alert Id: {Id} resolution: {resolution} exception: {e}");
			}
			IsResolveInProgress = false;
		}, () => !IsAlertDeleted && !IsResolveInProgress));

		public RelayCommand TrustCommand => _trustCommand ?? (_trustCommand = new RelayCommand(async () =>
		{
			if (IsAlertDeleted || IsResolveInProgress)
				return;
			IsResolveInProgress = true;
			var resolution = RememberChoice ? AlertActionType.AllowAndWhiteList : AlertActionType.AllowOnce;
			try
			{
				if (await _client.ResolveAlert(Id, resolution, _cancellationToken.Token))
					State = AlertState.Trusted;
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to Trust alert Id: {Id} resolution: {resolution} exception: {e}");
			}
			IsResolveInProgress = false;
		}, () => !IsAlertDeleted && !IsResolveInProgress));

		public RelayCommand RecoverCommand => _recoverCommand ?? (_recoverCommand = new RelayCommand(async () =>
		{
			if (IsAlertDeleted || IsResolveInProgress)
				return;
			IsResolveInProgress = true;
			try
			{
				// The result is not checked; restore progress reaches the UI through the polled
				// restore status instead.
				await _client.ResolveAlert(Id, AlertActionType.RestoreFiles, _cancellationToken.Token);
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to Recover alert Id: {Id} exception: {e}");
			}
			IsResolveInProgress = false;
		}, () => !IsAlertDeleted && !IsResolveInProgress));

		public RelayCommand DontRecoverCommand => _dontRecoverCommand ?? (_dontRecoverCommand = new RelayCommand(async () =>
		{
			if (IsAlertDeleted)
				return;
			// This is set before the request, so every command disables at once and a repeated
			// call returns early.
			IsAlertDeleted = true;
			try
			{
				await _client.DeleteAlert(Id, _cancellationToken.Token);
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to DontRecover alert Id: {Id} exception: {e}");
			}
			// The token is cancelled after the delete attempt whether or not it succeeded, which
			// stops polling for this alert.
			_cancellationToken.Cancel();
		}, () => !IsAlertDeleted));

		public RelayCommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(async () =>
		{
			if (IsAlertDeleted)
				return;
			IsAlertDeleted = true;
			try
			{
				await _client.DeleteAlert(Id, _cancellationToken.Token);
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to Close alert Id: {Id} exception: {e}");
			}
			_cancellationToken.Cancel();
		}, () => !IsAlertDeleted));

		public RelayCommand WhiteListCommand => _whiteListCommand ?? (_whiteListCommand = new RelayCommand(() =>
		{
			// The async lambda returns at its first await, so the path is added before DeleteAlert
			// completes. If the alert is already deleted, the path is still added.
			CloseCommand.Execute(null);
			// The process list view model is resolved from the SimpleIoc default container.
			SimpleIoc.Default.GetInstance<IProcessListViewModel>().AddProcessCommand.Execute(Path);
		}));

		public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(async () =>
		{
			if (IsAlertDeleted)
				return;
			IsAlertDeleted = true;
			try
			{
				await _client.DeleteAlert(Id, _cancellationToken.Token);
			}
			catch (Exception e)
			{
				Logger.Error($"Failed to Ok alert Id: {Id} exception: {e}");
			}
			_cancellationToken.Cancel();
		}, () => !IsAlertDeleted));
	}
}
