using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using DraveZo;

namespace SolviTro
{
    /// <summary>
    /// This class is utility/helper class which provides all PowerPoint related information to derived classes.
    /// </summary>
    public class PPTInfoProvider : IPPTInfoProvider
    {
        #region data members
        private SlideShowWindow _slideShowWindow;
        /// <summary>
        /// -1 until the constructor stores the board id passed in.
        /// </summary>
        private int _slideShowBoardId = -1;
        #endregion data members

        #region constructor
        public PPTInfoProvider(SlideShowWindow slideShowWindow, int boardId)
        {
            SlideShowWindow = slideShowWindow;
            _slideShowBoardId = boardId;
        }
        #endregion constructor
        #region Public Properties

        public SlideShowWindow SlideShowWindow
        {
            get
            {
                return _slideShowWindow;
            }
            set
            {
                // Clearing the cached rectangle here makes GetPresentationRect measure the new
                // window instead of returning the bounds of the old one.
                presentationRect = Rect.Empty;
                _slideShowWindow = value;
            }
        }

        internal int SlideShowBoardId
        {
            get
            {
                return _slideShowBoardId;
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets current slide index.
        /// </summary>
        /// <param name="clickIndex">Click index for current slide.</param>
        /// <returns>Current slide.</returns>
        public int GetCurrentSlideIndex(out int clickIndex)
        {
            clickIndex = -1;
            try
            {
                if (SlideShowWindow != null && SlideShowWindow.View != null)
                {
                    if (SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
                    {
                        return -1;
                    }
                    clickIndex = SlideShowWindow.View.GetClickIndex();
                    // A view with no current slide reports 0, not -1, so callers can tell it apart
                    // from a finished show.
                    return SlideShowWindow.View.Slide != null ? SlideShowWindow.View.Slide.SlideIndex : 0;
                }
            }
            catch (System.Exception)
            {
                // Any exception from the slide show view collapses to -5, which the matching timer
                // treats as the show having terminated; -1 means no window or view, or the show is
                // done.
                return -5;
            }
            return -1;
        }

        /// <summary>
        /// Gets slide count.
        /// </summary>
        /// <returns>Number of slides in the presentation.</returns>
        public int GetSlideCount()
        {
            // Returns 0 once the show is done, so GetSlideNames then returns null instead of an
            // empty array.
            if (SlideShowWindow == null || SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
            {
                return 0;
            }
            return SlideShowWindow.Presentation.Slides.Count;
        }

        /// <summary>
        /// Gets slide names in the presentation.
        /// </summary>
        /// <returns>Slide names.</returns>
        public string[] GetSlideNames()
        {
            int count = GetSlideCount();
            string[] titles = null;
            if (count > 0)
            {
                titles = new string[count];
                // Titles are stored by SlideIndex, which is 1-based, so slide 1 goes to element 0;
                // the array is sized from the same Slides.Count.
                foreach (Slide slide in SlideShowWindow.Presentation.Slides)
                {
                    string title = String.Empty;
                    if (slide.Shapes.HasTitle == MsoTriState.msoTrue &&
                        slide.Shapes.Title.HasTextFrame == MsoTriState.msoTrue &&
                        slide.Shapes.Title.TextFrame.HasText == MsoTriState.msoTrue)
                    {
                        title = slide.Shapes.Title.TextFrame.TextRange.Text;
                    }
                    // With no title text, the first placeholder (index 1, as Office collections
                    // count from 1) is tried instead; any failure there is swallowed and the slide
                    // falls back to the numbered text-free label.
                    if (title.Length == 0)
                    {
                        try
                        {
                            Shape firstShape = slide.Shapes.Placeholders[1];
                            title = (firstShape.HasTextFrame == MsoTriState.msoTrue &&
                                firstShape.TextFrame.HasText == MsoTriState.msoTrue) ?
                                firstShape.TextFrame.TextRange.Text : String.Empty;
                        }
                        catch (System.Exception)
                        {

                        }
                    }
                    // A title of only whitespace is treated like no title, so the slide still gets
                    // a readable label.
                    if (string.IsNullOrWhiteSpace(title))
                    {
                        titles[slide.SlideIndex - 1] = string.Format(StringConstants.STR_PPT_SLIDE_NO_TEXT, slide.SlideIndex);
                    }
                    else
                    {
                        titles[slide.SlideIndex - 1] = string.Format(StringConstants.STR_PPT_SLIDE_TEXT, slide.SlideIndex, title);
                    }
                }
            }
            return titles;
        }

        /// <summary>
        /// Gets the current slide show window handle.
        /// </summary>
        /// <returns>Slide show window handle.</returns>
        public IntPtr GetSlideShowHandle()
        {
            // Throws when no window is set; unlike the other getters this one has no null check.
            return new IntPtr(SlideShowWindow.HWND);
        }

        /// <summary>
        /// Gets index for the specified page.
        /// </summary>
        /// <param name="pageName">PageName whoes index to get.</param>
        /// <returns>Index for the specified page.</returns>
        public int GetIndexForPage(string pageName)
        {
            if (SlideShowWindow != null)
            {
                foreach (Slide slide in SlideShowWindow.Presentation.Slides)
                {
                    if (slide.Name == pageName)
                        return slide.SlideIndex;
                }
            }
            // 0 means no slide had that name, since slide indices start at 1.
            return 0;
        }

        /// <summary>
        /// Gets the rectangle for the presentation.
        /// </summary>
        /// <returns>Presentation rectangle.</returns>
        protected Rect presentationRect = Rect.Empty;
        public virtual Rect GetPresentationRect()
        {
            Rect rect = presentationRect;
            // The cached rectangle wins when set; otherwise the window bounds are read fresh on
            // every call and never cached.
            if (SlideShowWindow != null && presentationRect.IsEmpty)
            {
                rect = NativeInteropHelpers.GetWindowRectEx(new IntPtr(SlideShowWindow.HWND), null);
            }
            return rect;
        }

        /// <summary>
        /// Checks if previous is enabled forthe presentation.
        /// </summary>
        /// <returns></returns>
        public bool ShouldEnablePreviousBtn()
        {
            // After the show ends, previous stays enabled so the user can step back into the last
            // slide.
            if (SlideShowWindow != null && SlideShowWindow.View != null && SlideShowWindow.View.State == PpSlideShowState.ppSlideShowDone)
            {
                return true;
            }
            bool shouldEnable = true;
            if (SlideShowWindow != null && SlideShowWindow.View != null && SlideShowWindow.View.Slide != null)
            {
                int clickIndex = SlideShowWindow.View.GetClickIndex();
                // Previous is disabled only on slide 1 before any click has played.
                shouldEnable = SlideShowWindow.View.Slide.SlideIndex != 1 || SlideShowWindow.View.GetClickIndex() > 0;
            }
            return shouldEnable;
        }
        #endregion Interface methods
    }
}
