/*
 * Holds and validates the create-account form: the username, the password as a SecureString, the
 * first and last name, and the organization type, with failures exposed through
 * INotifyDataErrorInfo. Errors live in one dictionary keyed by property name, each entry holding a
 * single message. CheckCredentials rebuilds that dictionary from scratch, each setter removes its
 * own key when its value changes, and SetError marks username and password together with a message
 * supplied by the caller. Password errors are announced by raising HasPasswordErrors, while the
 * other fields use ErrorsChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Windows.Controls;

using ARPTray.Properties;

namespace ARPTray.ViewModel
{
    public class CreateCredentialsViewModel : ViewModelBase, INotifyDataErrorInfo
    {
        private string _username;
        private SecureString _securePassword;
        /// <summary>
        /// Passwords shorter than this fail CheckCredentials; a password of 8 characters passes.
        /// </summary>
        private const int MinimalPasswordLength = 8;
        /// <summary>
        /// Starts true because no password has been set yet.
        /// </summary>
        private bool _isEmptyPassword = true;
        private string _firstName;
        private string _lastName;
        private OrganizationTypes _organizationType;

        /// <summary>
        /// Maps a property name to its messages; CheckCondition and SetError always store a
        /// one-element list, and an absent key means the field is valid.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errorDictionary = new Dictionary<string, List<string>>();

        public string Username
        {
            get { return _username; }
            set
            {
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
                    // Requires a non-null SecureString; an empty one sets IsEmptyPassword to true.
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

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (Set(ref _firstName, value))
                {
                    RemoveError("FirstName");
                }
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (Set(ref _lastName, value))
                {
                    RemoveError("LastName");
                }
            }
        }

        public bool HasPasswordErrors
        {
            get { return _errorDictionary.ContainsKey("SecurePassword"); }
        }

        public OrganizationTypes OrganizationType
        {
            get { return _organizationType; }
            set
            {
                Set(ref _organizationType, value);
            }
        }

        #region INotifyDataErrorInfo members

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return _errorDictionary.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns null for an empty name, when no errors exist, or for a field without an
            // entry; otherwise it returns the stored list itself.
            if (string.IsNullOrEmpty(propertyName) || !HasErrors)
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

        public PasswordBox ViewPasswordBox { get; set; }

        public void SetError(string error)
        {
            // The same message lands on both keys and replaces any earlier messages there.
            _errorDictionary["Username"] = new List<string> { error };
            _errorDictionary["SecurePassword"] = new List<string> { error };

            UpdateErrors();
        }
        private void UpdateErrors()
        {
            // Password errors are announced through this property instead of through
            // ErrorsChanged.
            RaisePropertyChanged(() => HasPasswordErrors);
            // Every field is announced, so one whose error was just removed is shown without it.
            foreach (var prop in new[] { "Username", "SecurePassword", "FirstName", "LastName" })
            {
                if (prop != "SecurePassword")
                {
                    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(prop));
                }
            }
        }

        private bool IsValidUsername(string email)
        {
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }

            int indexOfAt = email.IndexOf("@");
            if (indexOfAt == -1)
            {
                return false;
            }

            return indexOfAt < email.LastIndexOf(".");
        }

        public bool CheckCredentials()
        {
            // Cleared first, so errors from earlier checks or from SetError do not survive a new
            // attempt.
            _errorDictionary.Clear();

            // Both username checks write to the same key, so the format check runs only for a
            // name that is not empty, and an empty name shows the empty-username message.
            CheckCondition(() => string.IsNullOrEmpty(Username), "Username", Resources.CreateAccountErrorEmptyUsername);
            CheckCondition(() => !string.IsNullOrEmpty(Username) && !IsValidUsername(Username), "Username", Resources.LoginErrorInvalidUsername);

            // A null password counts as empty here, whereas the setter requires a non-null value.
            var hasPassword = _securePassword != null && _securePassword.Length != 0;
            CheckCondition(() => !hasPassword, "SecurePassword", Resources.CreateAccountErrorEmptyPassword);

            // Only a non-empty password is measured, so the empty and short cases exclude each
            // other: 0 characters gives the empty message, 5 gives the short message, and 8 gives
            // none.
            var shortPassword = hasPassword && _securePassword.Length < MinimalPasswordLength;
            CheckCondition(() => shortPassword, "SecurePassword", Resources.CreateAccountErrorShortPassword);

            CheckCondition(() => String.IsNullOrEmpty(FirstName), "FirstName", Resources.CreateAccountErrorEmptyFirstName);
            CheckCondition(() => String.IsNullOrEmpty(LastName), "LastName", Resources.CreateAccountErrorEmptyLastName);
            
            // UpdateErrors announces every field, so those whose errors have disappeared too.
            UpdateErrors();
            // True only when none of the checks above wrote an entry.
            return !HasErrors;
        }

        private void RemoveError(string propertyName)
        {
            // Only a key that was actually present is announced, so setting an already valid field
            // raises nothing.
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
            // Joins the first message of each entry with "\n"; when there are no errors the result
            // stays null.
            string errorText = null;
            foreach (var item in _errorDictionary)
            {
                if (item.Value.Count > 0)
                {
                    if (!string.IsNullOrEmpty(errorText))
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
            if (hasErrorCondition.Invoke())
            {
                // A later failing check on the same key replaces the earlier message.
                _errorDictionary[propertyName] = new List<string> { errorText };
            }
        }

        public void Clear()
        {
            // Each setter used here also removes its own error entry, but only when its value
            // actually changes.
            Username = "";

            ViewPasswordBox?.Clear();
            // A new instance always differs from the stored one, so the setter runs and
            // IsEmptyPassword becomes true.
            SecurePassword = new SecureString();

            FirstName = "";
            LastName = "";
            // Home is the organization type that a cleared form returns to.
            OrganizationType = OrganizationTypes.Home;
            
            // Drops errors left on fields whose setter saw no change, for example a username that
            // was already empty.
            _errorDictionary.Clear();
            UpdateErrors();
        }
        public void ClearError()
        {
            _errorDictionary.Clear();
            UpdateErrors();
        }
    }
}
