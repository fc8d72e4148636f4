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

        /// <summary>
        /// Queues the call and returns at once. Before Init the calling thread's dispatcher is used.
        /// </summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            (_dispatcher ?? Dispatcher.CurrentDispatcher).BeginInvoke(method, args);
        }
    }
}
