using System;

namespace VellaNia.Events
{
    /// <summary>
    /// Carries a command string to handlers.
    /// </summary>
    internal class ExecuteCommandEventArgs : EventArgs
    {
        private string _command;
        internal ExecuteCommandEventArgs(string command)
        {
            _command = command;
        }

        internal string Command
        {
            get { return _command; }
        }
    }
}
