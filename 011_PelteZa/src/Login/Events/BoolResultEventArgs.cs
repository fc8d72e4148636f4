using System;

namespace PelteZa.Login.Events
{
    /// <summary>
    /// Result of a yes/no request; Context is the caller's object handed in with the request.
    /// </summary>
    public class BoolResultEventArgs : EventArgs
    {
        public object Context { get; set; }
        public bool Result { get; set; }
    }
}
