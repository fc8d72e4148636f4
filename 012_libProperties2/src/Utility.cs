using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace libProperties2
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Calls to this method are removed from non-DEBUG builds, and even in DEBUG it throws only
        /// when ThrowOnUnexistingPropertyName is true.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public virtual void CheckIfPropertyNameExists(string property)
        {
            if (TypeDescriptor.GetProperties(this)[property] == null)
            {
                var msg = "No such property name: " + property;
                if (ThrowOnUnexistingPropertyName)
                    throw new Exception(msg);
            }
        }
        protected virtual bool ThrowOnUnexistingPropertyName { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the event to a local keeps an unsubscribe between the null check and the
            // call from raising NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }

    public class CommandDelegate : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        // Command that always can execute.
        public CommandDelegate(Action<object> execute)
            : this(execute, null)
        {
        }//constructor

        public CommandDelegate(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }//constructor

        [DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            // A null predicate means the command is always enabled.
            return _canExecute == null || _canExecute(parameters);
        }//CanExecute

        // Let WPF manage the CanExecute changes
        public event EventHandler CanExecuteChanged
        {
            // WPF re-queries CanExecute whenever CommandManager suggests it, so no manual change
            // notification is needed.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }//Execute
    }
}
