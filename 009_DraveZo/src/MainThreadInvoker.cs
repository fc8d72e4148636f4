using System;
using System.Windows.Threading;

namespace DraveZo
{
    /// <summary>
    /// Runs work on the thread that called Init (the UI thread), through its dispatcher.
    /// </summary>
    public static class MainThreadInvoker
    {
        private static Dispatcher _dispatcher;

        public static void Init()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        private static Dispatcher MainDispatcher
        {
            get
            {
                System.Windows.Application app = System.Windows.Application.Current;
                return app != null ? app.Dispatcher : Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>
        /// Queues the call and returns at once. Before Init the application's dispatcher is used (the
        /// calling thread's when there is no application).
        /// </summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            (_dispatcher ?? MainDispatcher).BeginInvoke(method, args);
        }

        /// <summary>Runs the call on the UI thread, waits for it and returns its result.</summary>
        public static object Invoke(Delegate method, params object[] args)
        {
            return (_dispatcher ?? MainDispatcher).Invoke(method, args);
        }
    }
}
