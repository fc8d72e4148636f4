/*
 * Shows the finger-ink notice near the bottom of a display's working area, reusing a static
 * instance while it stays open. Show registers the instance and OnClosed clears it. As a result,
 * the board flag given on a later call takes effect only after the earlier dialog has closed.
 */
using System;
using System.Drawing;
using DraveZo;

namespace InkToolbars.View.Dialogs
{
    public class NoFingerDialog : DialogBase
    {
        private static NoFingerDialog _instance = null;

        public NoFingerDialog(bool bConnectedBoard)
        {
            PrimaryButtonText = StringConstants.STR_OK;
            CentralContent = new NoFingerContent(bConnectedBoard);
        }


        public new void Show()
        {
            _instance = this;
            base.Show();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            _instance = null;
            base.OnClosed(e);
        }

        public static void ShowNoFingerDialog(string display, DisplayUtils displayUtils, ToolbarSize size, bool bBoardConnected)
        {
            if (string.IsNullOrEmpty(display))
                return;

            Rectangle screenBounds = DisplayMapper.GetWorkingAreaForDisplayAsRectangle(display);
            System.Windows.Rect screenRect = RectHelpers.RectFromRectangle(screenBounds);

            // The working area is converted here with DPIUtils.DivideByDPI, rather than through
            // the window's presentation source.
            screenRect = DPIUtils.DivideByDPI(screenRect);

            if (null == _instance)
            {
                _instance = new NoFingerDialog(bBoardConnected);
            }

            if (null != _instance)
            {
                _instance.UpdateComponentSize(displayUtils, size);

                if (double.IsNaN(_instance.ActualWidth) || 0 == _instance.ActualWidth)
                {
                    _instance.Left = -10000;

                    _instance.Show();
                }

                // Centres the dialog horizontally and places its bottom half a dialog height above
                // the working area's bottom. For example, an area of 0 to 1920 by 0 to 1080 and a
                // 400 by 200 dialog give Left 760 and Top 1080 - 300 = 780.
                _instance.Left = (screenRect.Left + screenRect.Right - _instance.ActualWidth)/2;
                _instance.Top = screenRect.Bottom - _instance.ActualHeight * 1.5;

                _instance.Show();
                _instance.Topmost = false;
                _instance.Topmost = true;
            }
        }
    }
}
