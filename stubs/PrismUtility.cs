// Stand-in for the maker's CalroVex.PrismUtility assembly: a notifying base class that validates
// its properties with DataAnnotations, and a typed delegate command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace CalroVex.PrismUtility
{
    /// <summary>
    /// The errors of an object, by property name.
    /// </summary>
    public class ErrorsContainer
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private readonly Action<string> _raiseErrorsChanged;

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            _raiseErrorsChanged = raiseErrorsChanged;
        }

        public bool HasErrors => _errors.Values.Any(errors => errors.Count > 0);

        public IEnumerable<string> GetErrors(string propertyName)
        {
            return _errors.TryGetValue(propertyName ?? "", out List<string> errors) ? errors : Enumerable.Empty<string>();
        }

        public void SetErrors(string propertyName, List<string> errors)
        {
            _errors[propertyName ?? ""] = errors ?? new List<string>();
            _raiseErrorsChanged(propertyName);
        }
    }

    public abstract class ValidatableNotificationObject : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        protected ValidatableNotificationObject()
        {
            ErrorsContainer = new ErrorsContainer(propertyName => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName)));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => ErrorsContainer.HasErrors;

        protected ErrorsContainer ErrorsContainer { get; }

        public IEnumerable GetErrors(string propertyName) => ErrorsContainer.GetErrors(propertyName);

        /// <summary>
        /// Validates every property that has a ValidationAttribute; true when no errors remain.
        /// </summary>
        public virtual bool ValidateProperties()
        {
            foreach (PropertyInfo property in GetType().GetRuntimeProperties().Where(p => p.GetCustomAttributes(typeof(ValidationAttribute)).Any()))
            {
                ValidateProperty(property.Name);
            }

            return !HasErrors;
        }

        public virtual bool ValidateProperty(string propertyName)
        {
            PropertyInfo property = GetType().GetProperty(propertyName ?? "");
            if (property == null)
            {
                return true;
            }

            var errors = new List<string>();
            bool isValid = TryValidateProperty(property, errors);
            ErrorsContainer.SetErrors(propertyName, errors);
            return isValid;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field, raises PropertyChanged and validates the property.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            storage = value;
            RaisePropertyChanged(propertyName);
            ValidateProperty(propertyName);
            return true;
        }

        /// <summary>
        /// Runs the validation attributes of the property's most derived declaration on its
        /// current value: an override that declares its own attributes replaces those of the base.
        /// </summary>
        protected virtual bool TryValidateProperty(PropertyInfo propertyInfo, List<string> propertyErrors)
        {
            var results = new List<ValidationResult>();
            var context = new ValidationContext(this) { MemberName = propertyInfo.Name };
            IEnumerable<ValidationAttribute> attributes = Enumerable.Empty<ValidationAttribute>();
            for (Type type = propertyInfo.DeclaringType; type != null && !attributes.Any(); type = type.BaseType)
            {
                attributes = type.GetProperty(propertyInfo.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)?.GetCustomAttributes<ValidationAttribute>(false) ?? attributes;
            }

            bool isValid = Validator.TryValidateValue(propertyInfo.GetValue(this), context, results, attributes);
            propertyErrors.AddRange(results.Select(r => r.ErrorMessage));
            return isValid;
        }
    }

    internal interface IReEvaluatableCommand
    {
        void RaiseCanExecuteChanged();
    }

    public class StrongDelegateCommand<T> : ICommand, IReEvaluatableCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public StrongDelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter) => _execute((T)parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public static class StrongDelegateCommandHelper
    {
        /// <summary>
        /// Tells the command's listeners to ask CanExecute again.
        /// </summary>
        public static void ReEvaluateCanExecutCommand(ICommand command, object parameter = null)
        {
            (command as IReEvaluatableCommand)?.RaiseCanExecuteChanged();
        }
    }
}
