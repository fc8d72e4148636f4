using System;
using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when a contact touches the board.
    /// </summary>
    public delegate void BoardContactDownEventHandler(object sender, EventArgs e);
}
