using System;
using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when a contact is lifted from the board.
    /// </summary>
    public delegate void BoardContactUpEventHandler(object sender, EventArgs e);
}
