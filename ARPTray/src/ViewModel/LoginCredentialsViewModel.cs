/*
 * Holds and validates the login form's username and password, with failures exposed through
 * INotifyDataErrorInfo using one message per field in a dictionary keyed by property name. The
 * username starts as AccountViewModel.PersistentUsername and is reset to that value.
 * CheckCredentials only requires both fields to be non-empty.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using AccountClient.ViewModel;
using ARPTray.Properties;
using System.Windows.Controls;

namespace ARPTray.ViewModel
{
public class LoginCredentialsViewModel : ViewModelBase, INotifyDataErrorInfo
{
    private string _username;
    private SecureString _securePassword;
    private bool _isEmptyPassword = true;

    private readonly Dictionary<string, List<string>> _errorDictionary = new Dictionary<string, List<string>>();

    public LoginCredentialsViewModel()
    {
        // Prefills the stored username; the setter trims the value, so PersistentUsername must not
        // be null here.
        Username = AccountViewModel.PersistentUsername;
    }

    public string Username
    {
        get { return _username; }
        set
        {
            // Trimmed before it is stored; a change removes any username error.
            if (Set(ref _username, value.Trim()))
            {
                RemoveError("Username");
            }
        }
    }

    public SecureString SecurePassword
    {
        get
        {
            return _securePassword;
        }

        set
        {
            if (Set(ref _securePassword, value))
            {
                RemoveError("SecurePassword");
                // An empty SecureString sets IsEmptyPassword to true; the value itself must not be
                // null.
                IsEmptyPassword = _securePassword.Length == 0;
            }
        }
    }

    public bool IsEmptyPassword
    {
        get
        {
            return _isEmptyPassword;
        }

        private set
        {
            Set(ref _isEmptyPassword, value);
        }
    }

    /// <summary>
    /// Password errors are signalled by this property changing, not through ErrorsChanged.
    /// </summary>
    public bool HasPasswordErrors
    {
        get { return _errorDictionary.ContainsKey("SecurePassword"); }
    }

    public PasswordBox ViewPasswordBox { get; set; }

    #region INotifyDataErrorInfo members

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors
    {
        get { return _errorDictionary.Count > 0; }
    }

    public IEnumerable GetErrors(string propertyName)
    {
        // Returns the stored list, or null for an empty name, when no errors exist, or for a field
        // with no entry.
        if (String.IsNullOrEmpty(propertyName) || !HasErrors)
        {
            return null;
        }

        List<string> list;
        if (!_errorDictionary.TryGetValue(propertyName, out list))
        {
            return null;
        }

        return list;
    }
    #endregion

    public void SetError(string error)
    {
        // Used for a rejected login: both fields carry the same message, replacing any earlier
        // ones.
        _errorDictionary["Username"] = new List<string> { error };
        _errorDictionary["SecurePassword"] = new List<string> { error };

        UpdateErrors();
    }

    private void UpdateErrors()
    {
        RaisePropertyChanged(() => HasPasswordErrors);
        // Every field is announced, so one whose error was just removed is shown without it.
        foreach (var prop in new[] { "Username", "SecurePassword" })
        {
            if (prop != "SecurePassword")
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(prop));
            }
        }
    }

    public bool CheckCredentials()
    {
        // Starts empty, so each check reflects only the current input.
        _errorDictionary.Clear();

        // Only emptiness is checked here; login names have no format rule.
        CheckCondition(() => String.IsNullOrEmpty(Username), "Username", Resources.LoginErrorEmptyUsername);
        // A null password counts as empty, just like a zero-length one.
        CheckCondition(() => _securePassword == null || _securePassword.Length == 0, "SecurePassword", Resources.LoginErrorEmptyPassword);

        UpdateErrors();
        return !HasErrors;
    }

    private void RemoveError(string propertyName)
    {
        // Nothing is raised when the field had no error.
        if (_errorDictionary.Remove(propertyName))
        {
            if (propertyName == "SecurePassword")
            {
                RaisePropertyChanged(() => HasPasswordErrors);
            }
            else
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }
    }

    public string CreateErrorText()
    {
        // Builds one line per failing field from its first message; the result is null when there
        // are no errors.
        string errorText = null;
        foreach (var item in _errorDictionary)
        {
            if (item.Value.Count > 0)
            {
                if (!String.IsNullOrEmpty(errorText))
                {
                    errorText += "\n";
                }
                errorText += item.Value[0];
            }
        }
        return errorText;
    }

    public void CheckCondition(Func<bool> hasErrorCondition, string propertyName, string errorText)
    {
        if (hasErrorCondition())
        {
            _errorDictionary[propertyName] = new List<string> { errorText };
        }
    }

    public void ClearCredentials()
    {
        // When a view has registered its PasswordBox, that box is emptied as well.
        ViewPasswordBox?.Clear();

        // Resets to the stored username rather than to an empty string.
        Username = AccountViewModel.PersistentUsername;
        // A fresh instance always counts as a change, so IsEmptyPassword becomes true and any
        // password error is removed.
        SecurePassword = new SecureString();
    }
    public void ClearError()
    {
        _errorDictionary.Clear();
        UpdateErrors();
    }
}
}
