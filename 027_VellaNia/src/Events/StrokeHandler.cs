using System;
using System.Runtime.Versioning;

namespace VellaNia.Events
{
    //Delegate for InkStrokes.  Returns an event containing the stroke data.
    public delegate void StrokeHandler(object sender, StrokeEventArgs e);
}
