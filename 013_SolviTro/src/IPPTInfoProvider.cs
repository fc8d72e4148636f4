using System;
using System.Windows;

namespace SolviTro
{
    /// <summary>
    /// What the slide-show ink asks of PowerPoint: slides, titles, the show's window and whether
    /// Previous makes sense.
    /// </summary>
    public interface IPPTInfoProvider
    {
        int GetCurrentSlideIndex(out int clickIndex);

        int GetSlideCount();

        string[] GetSlideNames();

        IntPtr GetSlideShowHandle();

        int GetIndexForPage(string pageName);

        Rect GetPresentationRect();

        bool ShouldEnablePreviousBtn();
    }
}
