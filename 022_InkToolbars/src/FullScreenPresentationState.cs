/*
 * Records one full-screen presentation window by its handle and display, together with whether
 * integration is on and the page count and page number its add-in last reported.
 */
using System;

namespace InkToolbars
{
    /// <summary>
    /// One full-screen presentation window: its display, and the page info its add-in reported.
    /// </summary>
    public class FullScreenPresentationState
    {
        public FullScreenPresentationState(string displayId, IntPtr hWnd, bool integrationEnabled)
        {
            DisplayId = displayId;
            HWND = hWnd;
            IntegrationEnabled = integrationEnabled;
        }

        public string DisplayId { get; set; }
        public IntPtr HWND { get; private set; }
        public bool IntegrationEnabled { get; set; }
        public int PageCount { get; private set; }
        public int PageNumber { get; private set; }

        /// <summary>
        /// Both values are set together with no range check; until the first call they are 0.
        /// </summary>
        public void SetPageState(int pageCount, int pageNumber)
        {
            PageCount = pageCount;
            PageNumber = pageNumber;
        }
    }
}
