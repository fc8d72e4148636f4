/*
 * Drives the full-screen toolbar strip of exit, more, previous page and next page buttons plus an
 * x-of-y page counter. When FullScreenHandle is set, that window is brought to the foreground
 * before a click synthesizes its keystrokes with keybd_event. The click then raises OnButtonClick
 * with a ButtonLabel. UpdateComponentSize styles the buttons one size step smaller than the
 * toolbar size it receives, and SetFullScreenInfo updates the counter from any thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.FullScreenToolbar
{
    /// <summary>
    /// Interaction logic for FullScreenToolbarControl.xaml
    /// </summary>
    public partial class FullScreenToolbarControl : UserControl
    {

        public event OnButtonClickHandler OnButtonClick;

        /// <summary>
        /// Zero means no window is brought forward, so synthesized keys go to whichever window has
        /// focus.
        /// </summary>
        public IntPtr FullScreenHandle
        {
            get { return _handle; }
            set { _handle = value; }
        }
        IntPtr _handle = IntPtr.Zero;

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
        /// <summary>
        /// Win32 virtual-key codes passed to keybd_event.
        /// </summary>
        public const byte VK_ESCAPE = 0x1B;
        public const byte VK_LEFT = 0x25;
        public const byte VK_RIGHT = 0x27;
        public const byte VK_E = 0x45;

        private const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        public FullScreenToolbarControl()
        {
            InitializeComponent();
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            this.FlowDirection = dispUtils.FlowDirection;

            // The button strip always runs left to right, so the page arrows keep their places
            // under a right-to-left flow direction.
            mainToolbar.FlowDirection = FlowDirection.LeftToRight;

            // Small maps to Medium and Large maps to Small; any other size is used as given.
            ToolbarSize useSize = size;
            if (size == ToolbarSize.Small)
            {
                useSize = ToolbarSize.Medium;
            }
            else if (size == ToolbarSize.Large)
            {
                useSize = ToolbarSize.Small;
            }
            xOfYButton.UpdateComponentSize(dispUtils, useSize);
            SetupActionButtons(dispUtils, useSize);
        }

        public void SetFullScreenInfo(int totalPageCount, int currentPageNumber)
        {
            // Calls from other threads are queued with BeginInvoke and return before the counter
            // changes.
            if (this.Dispatcher.CheckAccess())
            {
                // A current page of -1 shows the total as the current page and keeps Previous
                // enabled. For example, (10, 1) shows 1 of 10 with Previous disabled, and (10, -1)
                // shows 10 of 10.
                previousPageButton.ImageEnabled = (currentPageNumber <= 1) && (currentPageNumber != -1) ? false : true;
                xOfYButton.x = (uint)(currentPageNumber == -1 ? totalPageCount : currentPageNumber);
                xOfYButton.y = (uint)totalPageCount;
                xOfYButton.InvalidateVisual();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action<int, int>(SetFullScreenInfo), totalPageCount, currentPageNumber);
            }
        }

        private void SetupPressedStateImages(ClickableBoardImage image, string name, DisplayUtils dispUtils, ToolbarSize size)
        {
            // Missing or non-image resources leave the image's sources unchanged. The pressed
            // image uses the same name with "Hot" appended, while the icon size resource is read
            // on every call.
            Object obj = dispUtils.GetResource(size, name);
            if (obj != null && obj is ImageSource)
            {
                image.Source = obj as ImageSource;
                image.NormalImageSource = image.Source;
            }
            if ((obj = dispUtils.GetResource(size, name + "Hot")) != null && obj is ImageSource)
            {
                image.PressedImageSource = obj as ImageSource;
            }

            double buttonSize = (double)dispUtils.GetResource(size, "doubleFullScreenToolbarIconSize");
            image.Width = buttonSize;
            image.Height = buttonSize;
        }

        private void SetupActionButtons(DisplayUtils dispUtils, ToolbarSize size)
        {
            SetupPressedStateImages(exitButton, "FullScreenToolbarExit", dispUtils, size);
            SetupPressedStateImages(xOfYButton, "FullScreenToolbarXOfY", dispUtils, size);
            SetupPressedStateImages(moreButton, "FullScreenToolbarMore", dispUtils, size);
            SetupPressedStateImages(previousPageButton, "FullScreenToolbarPreviousPage", dispUtils, size);
            SetupPressedStateImages(nextPageButton, "FullScreenToolbarNextPage", dispUtils, size);
        }

        public void SetBackgroundColor(Color color)
        {
            // The default Color value is treated as unset and leaves the background unchanged.
            if (default(Color) == color)
            {
                return;
            }

            Brush brush = new SolidColorBrush(color);
            mainToolbar.Background = brush;
        }


        private void sendEscape()
        {

            if (_handle != IntPtr.Zero)
            {
                NativeInterop.GetInstance().SetForegroundWindow(_handle);
                Console.WriteLine(string.Format("Foreground Window is: {0}", _handle));

            }
            // Escape goes out through two routes: SendKeys.SendWait waits until the key is
            // processed, then keybd_event sends a raw down and up pair.
            System.Windows.Forms.SendKeys.SendWait("{ESC}");

            keybd_event(VK_ESCAPE, 0,
                KEYEVENTF_EXTENDEDKEY,
                0);
            keybd_event(VK_ESCAPE, 0,
                         KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP,
                         0);
        }

        public void PressKey(byte vk)
        {
            if (_handle != IntPtr.Zero)
            {
                NativeInterop.GetInstance().SetForegroundWindow(_handle);

            }

            // A key-down followed by a key-up, both with the extended flag, makes a single press.
            keybd_event(vk, 0,
                KEYEVENTF_EXTENDEDKEY,
                0);

            keybd_event(vk, 0,
                KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP,
                    0);
        }

        #region Event Handlers
        private void ExitButton_Click(object sender, EventArgs e)
        {
            // Escape reaches the target window before listeners learn of the exit.
            sendEscape();
            if (OnButtonClick != null)
            {
                OnButtonClick(ButtonLabel.EXIT);
            }
        }

        private void XofYButton_Click(object sender, EventArgs e)
        {
        }

        private void MoreButton_Click(object sender, EventArgs e)
        {
            // More sends no keystroke; it only asks listeners to extend.
            if (OnButtonClick != null)
            {
                OnButtonClick(ButtonLabel.EXTEND);
            }
        }

        private void PreviousPageButton_Click(object sender, EventArgs e)
        {
            // The arrow key goes to the target window first, and only then are listeners told.
            PressKey(VK_LEFT);
            
            if (OnButtonClick != null)
            {
                OnButtonClick(ButtonLabel.PREVIOUS);
            }
        }

        private void NextPageButton_Click(object sender, EventArgs e)
        {
            PressKey(VK_RIGHT);
            if (OnButtonClick != null)
            {
                OnButtonClick(ButtonLabel.NEXT);
            }
        }
        #endregion


        /// <summary>
        /// Returns the centre in screen coordinates and the width through the out parameter. The
        /// width is ActualWidth in layout units, not screen pixels.
        /// </summary>
        public Point GetControlCenterPointScreen(out double width)
        {
            width = ActualWidth;
            Point centerPointLocal = new Point(ActualWidth / 2, ActualHeight / 2);
            return PointToScreen(centerPointLocal);
        }
    }
}
