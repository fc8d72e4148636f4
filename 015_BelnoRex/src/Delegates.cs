using System;

namespace BelnoRex
{
    /// <summary>
    /// Uses an event signature identical to the standard eventhandler
    /// </summary>
    public delegate void NonToolBarClickHandler(object sender,EventArgs e);

    /// <summary>
    /// Raised when a note window finishes loading; pointID identifies the point it belongs to.
    /// </summary>
    public delegate void NoteWindowLoadedHandler(int pointID);

    public delegate void SBAwareInkLayerLoadedHandler();
}
