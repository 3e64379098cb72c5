using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using AlbeLix.Interfaces;

namespace AlbeLix.ViewModels
{
    /// <summary>
    /// Base for view models that raise change notifications and collect per-property validation
    /// errors for WPF bindings.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private Dictionary<string, PropertyInfo> _membersForValidation;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected event OnValidation OnValidation;

        protected readonly Dictionary<string, List<string>> PropErrors = new Dictionary<string, List<string>>();

        protected virtual bool ThrowOnInvalidPropertyName { get; set; } = true;

        public BaseViewModel()
        {
            // Reflects public properties once per instance; ValidateAll walks these names and
            // reads their values for the custom validation handler.
            _membersForValidation = GetType().GetProperties().ToDictionary(p => p.Name, p => p);
        }

        /// <summary>
        /// Returns false and raises nothing when the value is equal by the default comparer, so a
        /// binding does not loop.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            InvokePropertyChanged(propertyName);
            return true;
        }

        protected void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compiled away outside DEBUG builds, so release callers pay nothing and never throw.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var msg = "Invalid property name: " + propertyName;

                if (ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
            }
        }

        protected void InvokeErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shared by all instances; the sender is null, so bindings to static properties can
        /// refresh.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChangedStatic;

        public static void InvokePropertyChangedStatic(string propertyName)
        {
            PropertyChangedStatic?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null when there are no errors at all or none for the named property; an empty
        /// name yields every error flattened.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (PropErrors == null || PropErrors.Count <= 0)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(propertyName))
            {
                return PropErrors.ContainsKey(propertyName) ? PropErrors[propertyName] : null;
            }

            return PropErrors.SelectMany(x => x.Value);
        }

        public bool HasErrors => PropErrors?.Count > 0;

        /// <summary>
        /// Rebuilds all errors from scratch. ErrorsChanged is raised for every reflected property,
        /// even ones without errors, so stale UI errors clear.
        /// </summary>
        public virtual bool ValidateAll()
        {
            PropErrors.Clear();
            ICollection<ValidationResult> results = new List<ValidationResult>();
            var context = new ValidationContext(this);

            // The final true also runs attribute rules other than Required; results are matched to
            // properties by member name below.
            Validator.TryValidateObject(this, context, results, true);

            foreach (var member in _membersForValidation.Keys)
            {
                var errorDescriptions = results.Where(r => r.MemberNames.Contains(member)).Select(r => r.ErrorMessage).ToList();

                var localizedErrors = new List<string>();
                foreach (var error in errorDescriptions)
                {
                    // The error message doubles as a resource key. Without a running Application
                    // or a matching string resource the raw message is kept.
                    var localized = Application.Current?.TryFindResource(error) as string;
                    if (!string.IsNullOrEmpty(localized))
                    {
                        localizedErrors.Add(localized);
                    }
                    else
                    {
                        localizedErrors.Add(error);
                    }
                }

                // The custom handler sees the current property value. A null result simply adds
                // nothing.
                var customErrorDescriptions = OnValidation?.Invoke(member, _membersForValidation[member]?.GetValue(this, null));
                if (customErrorDescriptions != null)
                {
                    localizedErrors.AddRange(customErrorDescriptions);
                }

                if (localizedErrors.Count > 0)
                {
                    if (PropErrors.ContainsKey(member))
                    {
                        if (PropErrors[member] == null)
                        {
                            PropErrors[member] = localizedErrors;
                        }
                        else
                        {
                            PropErrors[member].AddRange(localizedErrors);
                        }
                    }
                    else
                    {
                        PropErrors.Add(member, localizedErrors);
                    }
                }

                InvokeErrorsChanged(member);
            }

            return HasErrors;
        }

        /// <summary>
        /// Validates one property against a candidate value that need not be stored yet. Returns
        /// false when any attribute or custom error exists.
        /// </summary>
        protected virtual bool Validate(object value, [CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // The property name keys the error table, so an empty one cannot be stored.
                throw new ArgumentNullException();
            }

            bool result = true;

            // clear errors list for specified property
            if (PropErrors.ContainsKey(propertyName))
            {
                PropErrors.Remove(propertyName);
            }

            List<string> localizedErrors = new List<string>();

            ICollection<ValidationResult> results = new List<ValidationResult>();
            var context = new ValidationContext(this, null, null) { MemberName = propertyName };

            if (!Validator.TryValidateProperty(value, context, results))
            {
                foreach (var validationResult in results)
                {
                    var localized = Application.Current?.TryFindResource(validationResult.ErrorMessage) as string;
                    if (!string.IsNullOrEmpty(localized))
                    {
                        localizedErrors.Add(localized);
                    }
                    else
                    {
                        localizedErrors.Add(validationResult.ErrorMessage);
                    }
                }
            }

            var customErrorDescriptions = OnValidation?.Invoke(propertyName, value);
            if (customErrorDescriptions != null && customErrorDescriptions.Count > 0)
            {
                localizedErrors.AddRange(customErrorDescriptions);
            }

            if (localizedErrors.Count > 0)
            {
                result = false;
                // Add is safe because the entry was removed above.
                PropErrors.Add(propertyName, localizedErrors);
            }

            // Raised even when valid, so a binding drops errors shown earlier.
            InvokeErrorsChanged(propertyName);
            return result;
        }
    }
}
