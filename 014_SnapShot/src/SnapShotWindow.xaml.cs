using System;
using System.Windows;
using ScreenCaptureLib;
using DraveZo;

namespace SnapShot
{
    /// <summary>
    /// Interaction logic for SnapShotWindow.xaml
    /// </summary>
    public partial class SnapShotWindow : DPIAwareWindow
    {
        /// <summary>
        /// Name of the application property that specifies what type of capture should be performed
        /// This name must match the name of the property that defines the ScreenCapture API
        /// </summary>
        public const string CaptureType = "CaptureType";

        /// <summary>
        /// Handle for this window.  Will be NULL until the window loaded event
        /// is signaled.  It's ok to leave this NULL for our use
        /// </summary>
        private IntPtr _handle;

        /// <summary>
        /// ctor
        /// </summary>
        public SnapShotWindow()
        {
            LocalizationUtils loc = LocalizationUtils.GetInstance();
            ScreenCapture.Initialize(loc);

            // This handler calls Show and Hide, so it fires during every capture, including one
            // started from Loaded.
            ScreenCapture.ScreenCaptureStateChanged += ScreenCapture_ScreenCaptureStateChanged;

            // Show the window on the display where the cursor is located.
            var scaleFactor = Capture.GetSystemDPIFactor();

            if (Application.Current != null)
            {
                string displayId = Application.Current.Properties["DisplayId"] as string;
                if (displayId != null)
                {
                    var point = ScreenCapture.GetDisplayCenter(displayId);
                    // GetDisplayCenter is divided by the system DPI factor to get WPF units; the
                    // offsets shift the window left and up so it sits roughly centred. For
                    // example, a centre of (1920, 1080) at factor 1.5 gives Left 1180 and Top 690.
                    this.Left = (point.X / scaleFactor) - 100;
                    this.Top = (point.Y / scaleFactor) - 30;
                }
            }

            // SetScaleForMonitorDPI below uses topLevelScaleXForm, which exists only after
            // InitializeComponent.
            InitializeComponent();

            this.Title = StringConstants.STR_CAPTURE_TITLE;

            // Determine and set the Single Monitor DPI Aware Scale
            var displayPointPosition = new Point(this.Left * scaleFactor, this.Top * scaleFactor);
            var monitorDpi = Capture.GetDpiFactorForCurrentDisplayWithPoint(displayPointPosition);
            SetScaleForMonitorDPI(monitorDpi);
        }

        /// <summary>
        /// Handle the window's loaded event
        /// </summary>
        private async void DPIAwareWindow_Loaded (object sender, RoutedEventArgs e)
        {
            // EnsureHandle creates the handle if it does not exist yet, so the button handlers can
            // bring this window to the front.
            _handle = new System.Windows.Interop
                .WindowInteropHelper(this).EnsureHandle();

            // If SnapShot was invoked in a mode where SnapShot should perform a
            // capture of some type then execute that code
            if (Application.Current != null && Application.Current.Properties[CaptureType] != null)
            {
                // The stored value must be a ScreenCaptureLib.CaptureType; any other non-null
                // object makes this cast throw inside an async void handler.
                ScreenCaptureLib.CaptureType type = (ScreenCaptureLib.CaptureType)Application.Current.Properties[CaptureType];

                if (type == ScreenCaptureLib.CaptureType.Freehand)
                {
                    // Hide the window since we're invoking a cut
                    // operation before exiting
                    this.Hide();
                    // ConfigureAwait(true) resumes on the UI thread, which Close below requires.
                    await ScreenCapture.CaptureFreehand().ConfigureAwait(true);

                    // Force the application to shutdown, if we invoked with a
                    // special capture such as screen capture.
                    this.Close();
                }

                // Now that we've read the desired snip operation from the
                // properties collection, reset it in the properties collection,
                // so we can this take thru normal operation.
                Application.Current.Properties[CaptureType] = null;
            }
        }

        /// <summary>
        /// Event that fires whenever the screen capture state changes
        /// If a capture is active, hide this window, otherwise show it
        /// </summary>
        void ScreenCapture_ScreenCaptureStateChanged(object sender,
                                                 ScreenCaptureStateEventArgs e)
        {
            // Any state other than stopping counts as an active capture.
            if (e.CaptureState == ScreenCaptureState.CAPTURE_STOPPING)
            {
                this.Show();
            }
            else
            {
                // If ScreenCapture is active make sure this window
                // is not visible.
                this.Hide();
            }
        }

        /// <summary>
        /// Perform a freehand capture
        /// </summary>
        internal async System.Threading.Tasks.Task StartFreehandCapture()
        {
            // Reset global so that MainWindow
            // knows this is not msclip
            Application.Current.Properties[CaptureType] = null;

            // Freehand capture
            {
                await ScreenCapture.CaptureFreehand().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Sets the snapping scale for monitors at different dpi
        /// </summary>
        private void SetScaleForMonitorDPI(double monitorDpi)
        {
            var systemDpi = Capture.GetSystemDPIFactor();
            // The ratio is 1.0 on a display matching the system DPI; a 2.0 monitor under a 1.0
            // system doubles the buttons through the layout transform.
            this.topLevelScaleXForm.ScaleX = monitorDpi / systemDpi;
            this.topLevelScaleXForm.ScaleY = monitorDpi / systemDpi;
        }

        #region IDL Handlers

        /// <summary>
        /// Handle the 'Desktop' button press
        /// </summary>
        private async void Button_Click_Desktop(
            object sender, RoutedEventArgs e)
        {
            // A null display id is passed here.
            await ScreenCapture.CaptureDisplay
                (default(string)).ConfigureAwait(true);

            // Force the window into the foreground after the
            // ScreenCapture operation has completed
            Capture.ForceWindowIntoForeground(this._handle);
        }

        /// <summary>
        /// Handle the 'Rectangle' button press
        /// </summary>
        async private void Button_Click_Rectangle(object sender, RoutedEventArgs e)
        {
            await ScreenCapture.CaptureRectangle().ConfigureAwait(true);

            // Force the window into the foreground after the
            // ScreenCapture operation has completed
            Capture.ForceWindowIntoForeground(this._handle);
        }

        /// <summary>
        /// Handle the 'Freehand' button press
        /// </summary>
        async private void Button_Click_Freehand(object sender, RoutedEventArgs e)
        {
            await ScreenCapture.CaptureFreehand().ConfigureAwait(true);

            // Force the window into the foreground after the
            // ScreenCapture operation has completed
            Capture.ForceWindowIntoForeground(this._handle);
        }

        /// <summary>
        /// Handle the 'Window' button press
        /// </summary>
        async private void Button_Click_Window(object sender, RoutedEventArgs e)
        {
            await ScreenCapture.CaptureWindow().ConfigureAwait(true);

            // Force the window into the foreground after the
            // ScreenCapture operation has completed
            Capture.ForceWindowIntoForeground(this._handle);
        }

        /// <summary>
        /// Handle the window closed event to shut down
        /// the screen capture library
        /// </summary>
        private void DPIAwareWindow_Closed (
            object sender, EventArgs e)
        {
            // This matches the Initialize call in the constructor, so the library is shut down
            // once this window closes, including after an automatic freehand capture. A closed
            // window can no longer be shown or hidden, so later captures must not reach it.
            ScreenCapture.ScreenCaptureStateChanged -= ScreenCapture_ScreenCaptureStateChanged;
            ScreenCapture.Shutdown();
        }

        #endregion
    }
}
