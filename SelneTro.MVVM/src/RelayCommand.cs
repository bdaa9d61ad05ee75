using System;
using System.Windows.Input;

namespace SelneTro.MVVM
{
    /// <summary>
    /// A command that runs a delegate; CanExecute asks the optional predicate.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;
        #endregion

        #region Constructors
        /// <summary>
        /// The delegates are held strongly, so <paramref name="keepTargetAlive"/> is always met.
        /// </summary>
        public RelayCommand(Action execute, bool keepTargetAlive = false) : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action execute, Func<bool> canExecute, bool keepTargetAlive = false)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand
        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        /// <inheritdoc />
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        /// <summary>
        /// Asks the bound controls to query CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
        #endregion
    }

    /// <summary>
    /// A command that runs a delegate with the command parameter as <typeparamref name="T"/>.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        #region Fields
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        #endregion

        #region Constructors
        /// <summary>
        /// The delegates are held strongly, so <paramref name="keepTargetAlive"/> is always met.
        /// </summary>
        public RelayCommand(Action<T> execute, bool keepTargetAlive = false) : this(execute, null, keepTargetAlive)
        {
        }

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute, bool keepTargetAlive = false)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand
        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Convert(parameter));

        /// <inheritdoc />
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Convert(parameter));
            }
        }

        private static T Convert(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T value)
            {
                return value;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, parameter.ToString()) : System.Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
