using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace publicheaders
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// In non-DEBUG builds, calls to this method are removed at compile time. A missing
        /// property name throws only when ThrowOnUnexistingPropertyName is true.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public virtual void CheckIfPropertyNameExists(string property)
        {
            if (TypeDescriptor.GetProperties(this)[property] == null)
            {
                string error = "No such property name: " + property;
                if (ThrowOnUnexistingPropertyName) throw new Exception(error);
            }
        }

        protected virtual bool ThrowOnUnexistingPropertyName
        {
            get;
            private set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copy the handler to a local first, so a subscriber leaving between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
