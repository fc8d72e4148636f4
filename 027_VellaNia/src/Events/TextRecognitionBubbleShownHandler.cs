using System;
using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when the text recognition bubble is shown.
    /// </summary>
    public delegate void TextRecognitionBubbleShownHandler(object sender, EventArgs e);
}
