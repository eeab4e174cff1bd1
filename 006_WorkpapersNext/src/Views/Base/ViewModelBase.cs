using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Workpapers.Next.Views.Base
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged and keeps the validation errors of each
    /// property, so a bound view shows them.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// The error a required field shows while it is empty.
        /// </summary>
        protected const string ErrorStrRequired = "This field is required.";

        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool HasErrors => _errors.Any(e => e.Value.Count > 0);

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return _errors.SelectMany(e => e.Value).ToList();
            }

            return _errors.TryGetValue(propertyName, out var errors) ? errors : new List<string>();
        }

        /// <summary>
        /// Adds the error to the property once; adding it again changes nothing.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            if (!_errors.TryGetValue(propertyName, out var errors))
            {
                errors = new List<string>();
                _errors[propertyName] = errors;
            }

            if (errors.Contains(error))
            {
                return;
            }

            errors.Add(error);
            OnErrorsChanged(propertyName);
        }

        public void RemoveError(string propertyName, string error)
        {
            if (!_errors.TryGetValue(propertyName, out var errors) || !errors.Remove(error))
            {
                return;
            }

            if (errors.Count == 0)
            {
                _errors.Remove(propertyName);
            }

            OnErrorsChanged(propertyName);
        }

        protected void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            OnPropertyChanged(nameof(HasErrors));
        }
    }
}
