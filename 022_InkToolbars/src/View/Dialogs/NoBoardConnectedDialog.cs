/*
 * Tracks a static dialog instance that shows a fixed message with an OK button, centred on the
 * working area of a named display. ShowNoBoardConnectedDialog reuses the tracked instance or
 * creates a new one, then resizes and positions it. Show registers the instance and OnClosed
 * clears it, so the hide and is-showing helpers only see a dialog that is still open.
 */
using System.Drawing;
using DraveZo;


namespace InkToolbars.View.Dialogs
{
    public class NoBoardConnectedDialog : DialogBase
    {
        /// <summary>
        /// Set by Show and cleared in OnClosed, so a closed dialog is replaced by a new one on the
        /// next call.
        /// </summary>
        private static NoBoardConnectedDialog _instance = null;

        public NoBoardConnectedDialog()
        {
            PrimaryButtonText = StringConstants.STR_OK;
            CentralContent = new NoBoardConnectedContent();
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

        public static void ShowNoBoardConnectedDialog(string display, DisplayUtils displayUtils, ToolbarSize size)
        {
            if (string.IsNullOrEmpty(display))
                return;

            Rectangle screenBounds = DisplayMapper.GetWorkingAreaForDisplayAsRectangle(display);
            System.Windows.Rect screenRect = RectHelpers.RectFromRectangle(screenBounds);

            if (null == _instance)
            {
                _instance = new NoBoardConnectedDialog();
            }

            if (null != _instance)
            {
                _instance.UpdateComponentSize(displayUtils, size);

                // A dialog that was never shown has no measured size, so it is first shown off
                // screen at Left -10000 to obtain ActualWidth and ActualHeight before centring.
                if (double.IsNaN(_instance.ActualWidth) || 0 == _instance.ActualWidth)
                {
                    _instance.Left = -10000;

                    _instance.Show();
                }

                // Centres on the working area. For example, a working area from 0 to 1920 and a
                // dialog width of 400 give Left = 960 - 200 = 760. The working area is first
                // converted from pixels to device-independent units.
                System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual(_instance);
                if (null != source && null != source.CompositionTarget)
                    screenRect.Transform(source.CompositionTarget.TransformFromDevice);
                _instance.Left = (screenRect.Left + screenRect.Width / 2) - _instance.ActualWidth / 2;
                _instance.Top = (screenRect.Top + screenRect.Height / 2) - _instance.ActualHeight / 2;
                
                _instance.Show();
                // Toggling Topmost off and then on again puts the dialog back above other topmost
                // windows.
                _instance.Topmost = false;
                _instance.Topmost = true;
            }
        }

        public static void HideNoBoardConnectedDialog()
        {
            if (null != _instance && _instance.IsVisible)
            {
                _instance.Close();
            }
        }

        public static bool IsNoBoardConnectedDialogShowing()
        {
            if (null != _instance && _instance.IsVisible)
            {
                return true;
            }
            return false;
        }


    }
}
