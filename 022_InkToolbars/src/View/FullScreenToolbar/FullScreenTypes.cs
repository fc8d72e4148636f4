using System;

namespace InkToolbars.View.FullScreenToolbar
{
    /// <summary>The buttons of the full-screen presentation strip.</summary>
    public enum ButtonLabel { EXIT, EXTEND, PREVIOUS, NEXT }

    public delegate void OnButtonClickHandler(ButtonLabel label);
    public delegate void FSToolbarToolSelectedWithXMLHandler(FullScreenToolbarWindow toolbar, string toolChangeXml);
}
