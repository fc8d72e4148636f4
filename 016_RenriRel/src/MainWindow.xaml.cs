using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Timers;
using System.IO;
using DraveZo;
using DraleRix;
using InkToolbars.View.BoardAwareControls;
using Events = DraleRix.Events;
using SMARTDocumentViewerControl;
using System.Windows.Interop;

namespace RenriRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DPIAwareWindow
    {
        private delegate void SBSDKAttachDelegate();
        public const int RemoteAnnotationPointerId = 10000;

        private IntPtr m_hWndMain = IntPtr.Zero;
        private IntPtr m_hWndSBSDKAttach = IntPtr.Zero;
        private SBSDKConnector sbConnector;
        private List<int> boardIds;

        const String DOC_VIEWER_NAME = @"SMART Ink Document Viewer";
        private BoardAwareConsumer _boardConsumer;

        private TextWriter app_close_logger;

        public MainWindow()
        {
            InitializeComponent();

            // Set to the borders of the virtual screen area if the window is off-screen
            //demo window width
            if (Width > SystemParameters.VirtualScreenWidth)
                Width = SystemParameters.VirtualScreenWidth;

            //demo window height
            if (Height > SystemParameters.VirtualScreenHeight)
                Height = SystemParameters.VirtualScreenHeight;

            // We only set the left because the demo window always displays at the top of the screen
            double rightEdge = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;
            // A Left within 20 units of the right edge counts as off-screen. For example, on a
            // 0–3840 virtual screen, Left 3830 is reset to 0.
            if (Left < SystemParameters.VirtualScreenLeft || Left > (rightEdge - 20))
                Left = SystemParameters.VirtualScreenLeft;

            // Presently, we don't allow a SMARTBoard user to manually move the window vertically, but put this here against
            // the future
            double bottomEdge = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
            if (Top < SystemParameters.VirtualScreenTop || Top > (bottomEdge - 20))
                Top = SystemParameters.VirtualScreenTop;

            docViewerCtrl.OnError += new OnErrorHandler(docViewerCtrl_OnError);
            docViewerCtrl.OnInformation += new OnInformationHandler(docViewerCtrl_OnInformation);
            docViewerCtrl.OnSaved += new OnSavedHandler(docViewerCtrl_OnSaved);
            docViewerCtrl.OnRightToLeftChanged += new RightToLeftChangeHandler(docViewerCtrl_OnRightToLeftChanged);

            //open the file if the shell (right-click) set the startup filename
            if (App.startupFilename != null)
            {
                // This runs in the constructor, before Loaded, so WinHandle and the connector are
                // not yet set on the control.
                docViewerCtrl.OpenDocument(App.startupFilename, App.isCaptureTemporaryFile);
                if (App.isCaptureTemporaryFile)
                {
                    string productString = StringConstants.STR_SIDV;
                    string titleString = StringConstants.STR_VIEWER_TITLE_UNTITLED_DOCUMENT;
                    // A capture file is shown as untitled rather than under its temporary name.
                    docViewerCtrl.WindowTitle = string.Format("{0} - {1}", productString, titleString);;
                }
            }
        }

        void docViewerCtrl_OnRightToLeftChanged(bool bIsRightToLeft)
        {
            FlowDirection = (bIsRightToLeft) ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
        }

        private void docViewerCtrl_OnError(int errorType, String message)
        {
            // Error types other than 1–3 show nothing. The text shown is fixed per type.
            if (errorType == 1)
            {
                StyledMessageBox mm = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_1);
                mm.ShowDialog();
            }
            else if (errorType == 2)
            {
                StyledMessageBox mm = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_2);
                mm.ShowDialog();
            }
            else if (errorType == 3)
            {
                StyledMessageBox mm = new StyledMessageBox(this, StringConstants.STR_VIEWER_ERROR, StringConstants.STR_VIEWER_ERROR_3);
                mm.ShowDialog();
            }
        }

        private void docViewerCtrl_OnInformation(String message)
        {
            if (!String.IsNullOrEmpty(message))
            {
                System.Windows.MessageBox.Show(message, DOC_VIEWER_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void docViewerCtrl_OnSaved()
        {
            if (App.isCaptureTemporaryFile)
            {
                // The flag is cleared before deleting, so Closing does not attempt a second
                // delete. A failed delete is ignored and leaves the file in place.
                App.isCaptureTemporaryFile = false;
                try
                {
                    File.Delete(App.startupFilename);
                }
                catch (Exception) { }
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MainThreadInvoker.Init();

            // The handle is valid here because Loaded follows source initialization.
            m_hWndMain = new WindowInteropHelper(this).Handle;

            if (docViewerCtrl != null)
            {
                docViewerCtrl.WinHandle = m_hWndMain;
            }
            InitSBSDK();

            //ENHC0142366 - Resolution problem on SBSDK attach control in Document Viewer
            //	- Make a change that should force the RenderSize of this window to update
            Width = Width;
            Height += 1;

            // sbConnector is still null here when its construction failed.
            docViewerCtrl.SetSBSDKConnector(sbConnector);

            docViewerCtrl.SetScaleFactor(CurrentWindowScaleFactor, GetSystemDpiScale());
        }

        #region SBSDK Connector

        private void InitSBSDK()
        {
            try
            {
				// DPIUtils must be initialised before UpdateCurrentBoardIds reads DPIX and DPIY. A
				// throw here leaves sbConnector null and skips all board setup.
				DraveZo.DPIUtils.Init();

                sbConnector = new SBSDKConnector();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "MainWindow::InitSBSDK - Creating SBSDKConnector Exception");
            }
            if (sbConnector != null)
            {
                sbConnector.Init(m_hWndMain, true, true);
                _boardConsumer = new BoardAwareConsumer(this, sbConnector);
                RegisterSBConnectorSBSDKEvents();

                UpdateCurrentBoardIds();

                // Ready is set last, after the handlers are attached and board ids are known.
                sbConnector.Ready = true;
            }
        }

        private void DisconnectSBSDK()
        {
            if (sbConnector != null)
            {
                sbConnector.Shutdown();
                UnregisterSBConnectorSBSDKEvents();
                sbConnector = null;
            }
        }

        private void RegisterSBConnectorSBSDKEvents()
        {
            sbConnector.BoardNumberChanged += new Events.BoardNumberChangeHandler(SBSDKConnector_BoardNumberChanged);
            sbConnector.OnToolChange += new Events.ToolChangedExHandler(SBSDKConnector_SBToolChange);
            _boardConsumer.MonitorContactDown += new MonitorTouchEventHandler(BoardConsumer_ContactDown);
            _boardConsumer.MonitorContactMove += new MonitorTouchEventHandler(BoardConsumer_ContactMove);
            _boardConsumer.MonitorContactUp += new MonitorTouchEventHandler(BoardConsumer_ContactUp);
        }

        private void UnregisterSBConnectorSBSDKEvents()
        {
            sbConnector.BoardNumberChanged -= new Events.BoardNumberChangeHandler(SBSDKConnector_BoardNumberChanged);
            sbConnector.OnToolChange -= new Events.ToolChangedExHandler(SBSDKConnector_SBToolChange);
            _boardConsumer.MonitorContactDown -= new MonitorTouchEventHandler(BoardConsumer_ContactDown);
            _boardConsumer.MonitorContactMove -= new MonitorTouchEventHandler(BoardConsumer_ContactMove);
            _boardConsumer.MonitorContactUp -= new MonitorTouchEventHandler(BoardConsumer_ContactUp);
        }

        private void SBSDKConnector_BoardNumberChanged(object sender, EventArgs e)
        {
            UpdateCurrentBoardIds();
        }

        private void SBSDKConnector_SBToolChange(object sender, DraleRix.Events.ToolChangedExEventArgs e)
        {
            int boardId = e.BoardId;
            int event_id = e.PointerId;
            // Board id 0 combined with this pointer id marks a remote annotation. Such events pass
            // even before any board ids are known.
            bool isAnnotation = boardId == 0 && event_id == RemoteAnnotationPointerId;

            // Tool changes are dropped until UpdateCurrentBoardIds has produced a list.
            if (boardIds == null && !isAnnotation)
                return;

            // BeginInvoke queues the call on the window's dispatcher, so the control is touched
            // from that thread and the connector callback does not wait for it.
            this.Dispatcher.BeginInvoke(
                new Action<int, int, InkTool>(docViewerCtrl.SBSDKConnector_SBToolChange),
                new Object[] { boardId, event_id, e.Tool });
        }

        void BoardConsumer_ContactDown(Window w, Int32 pointerId, Point point, Size size)
        {
            this.Dispatcher.BeginInvoke(new Action<Window, Int32, Point, Size>(docViewerCtrl.SBSDKConnector_SBContactStart), new Object[] { w, pointerId, point, size });
        }

        void BoardConsumer_ContactMove(Window w, Int32 pointerId, Point point, Size size)
        {
            this.Dispatcher.BeginInvoke(new Action<Window, Int32, Point, Size>(docViewerCtrl.SBSDKConnector_SBContactMove), new Object[] { w, pointerId, point, size });
        }

        void BoardConsumer_ContactUp(Window w, Int32 pointerId, Point point, Size size)
        {
            this.Dispatcher.BeginInvoke(new Action<Window, Int32, Point, Size>(docViewerCtrl.SBSDKConnector_SBContactEnd), new Object[] { w, pointerId, point, size });
        }

        private void UpdateCurrentBoardIds()
        {
            // LocationChanged and SizeChanged also fire while the constructor clamps the position,
            // before Loaded. Board ids are computed only after that.
            if (IsLoaded)
            {
                if (BoardInfo.GetInstance() != null)
                {
                    // WPF units are converted to device pixels and truncated. For example, Left
                    // 100.7 at DPIX 1.5 gives 151.
                    int x = (int)(Left * DPIUtils.DPIX);
                    int y = (int)(Top * DPIUtils.DPIY);
                    int width = (int)(Width * DPIUtils.DPIX);
                    int height = (int)(Height * DPIUtils.DPIY);

                    var windowLocation = new System.Windows.Rect(x, y, width, height);
                    boardIds = BoardInfo.GetInstance().WindowLocation(windowLocation);
                    docViewerCtrl.HasBoardAttached = BoardInfo.GetInstance().HasAttachedBoard();

                    // The list is empty when the window covers no board. Only the first board sets
                    // the physical scale.
                    if (boardIds.Count > 0)
                    {
                        double widthCm = BoardInfo.GetInstance().GetBoardWidthCM(boardIds[0]);
                        System.Drawing.Rectangle boardSize = BoardInfo.GetInstance().GetBoardRect(boardIds[0], false);
                        if ((widthCm > 0) && (boardSize.Width > 0))
                        {
                            // This value is pixels per centimetre: for example, 1920 px over 160
                            // cm gives 12. Both values must be positive, which keeps zero or
                            // negative scales out.
                            docViewerCtrl.SetPhysicalDisplayScale(boardSize.Width / widthCm);
                        }
                    }
                }
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            UpdateCurrentBoardIds();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCurrentBoardIds();
        }

        #endregion

        private void LogExitMessage(string msg)
        {
            if (app_close_logger != null && msg != null)
            {
                app_close_logger.WriteLine(System.DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
                app_close_logger.Flush();
            }
        }
        /// <summary>
        /// Ask user to save document if needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// Called when the app is closed. A side effect is that alt-F4 SAVES
        /// the window state.
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try {
                // Closing can run again after a cancelled close, so any earlier writer is closed
                // first. FileMode.Create truncates the log on each attempt.
                if (app_close_logger != null) { app_close_logger.Close(); app_close_logger = null; }
                string tempFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sidv_exit_logging.txt");
                app_close_logger = new StreamWriter(new FileStream(tempFileName, FileMode.Create));
                LogExitMessage("Log Created, starting exit");
            } catch (System.Exception) {
                // On failure the logger stays null, and LogExitMessage then writes nothing.
                MessageBox.Show("Unable to create exit logging");
            }

            if (Properties.Settings.Default.WindowState != WindowState.Minimized)
            {
                LogExitMessage("Saving default window properties");
                // Settings are saved before the prompt, so they are saved even when the close is
                // then cancelled.
                Properties.Settings.Default.Save();
                LogExitMessage("Finished saving default window properties");
            }

            LogExitMessage("About to close document with prompt");
            var closeResult = docViewerCtrl.CloseDocumentWithPrompt(true);
            LogExitMessage("Document closed, result is "+closeResult.ToString());

            if (closeResult == MessageBoxResult.Cancel)
            {
                LogExitMessage("Close was cancelled");
                // Cancelling keeps the window open, and Closed does not fire.
                e.Cancel = true;
                return;
            }
            else if (App.isCaptureTemporaryFile && closeResult != MessageBoxResult.Cancel)
            {
                LogExitMessage("Deleting capture temporary file");
                try
                {
                    File.Delete(App.startupFilename);
                }
                catch (Exception) { }
                LogExitMessage("Deleted temporary file");
            }

            LogExitMessage("Unhooking events");
            docViewerCtrl.OnError -= new OnErrorHandler(docViewerCtrl_OnError);
            docViewerCtrl.OnInformation -= new OnInformationHandler(docViewerCtrl_OnInformation);
            docViewerCtrl.OnSaved -= new OnSavedHandler(docViewerCtrl_OnSaved);
            docViewerCtrl.OnRightToLeftChanged -= new RightToLeftChangeHandler(docViewerCtrl_OnRightToLeftChanged);
            LogExitMessage("Disposing");
            docViewerCtrl.Dispose();

            LogExitMessage("Window_Closing completed ok");
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            LogExitMessage("About to disconnect SBSDK");
            DisconnectSBSDK();
            LogExitMessage("SBSDK disconnected");

            LogExitMessage("About to call shutdown");
            // Closed runs only after an uncancelled Closing. Shutdown raises Exit, which ends the
            // usage-tracking session.
            if (app_close_logger != null) { app_close_logger.Close(); }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Suppress things that looks like a scrollbar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            DependencyObject hitObject = InputHitTest(point.Position) as DependencyObject;

            // Touches that land on a ScrollBar are marked handled, so the tunnelling event stops
            // here and the scrollbar does not receive the touch.
            if(XAMLHelpers.FindParent<System.Windows.Controls.Primitives.ScrollBar>(hitObject) != null)
            {
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        protected override void UpdateScaleFromCurrentLocation()
        {
            base.UpdateScaleFromCurrentLocation();

            // The base method recomputes CurrentWindowScaleFactor first, and the control then gets
            // the new value.
            docViewerCtrl.SetScaleFactor(CurrentWindowScaleFactor, GetSystemDpiScale());
        }

        protected override void UpdateSizeAndScale(double dpiScale, RECT newLocation)
        {
            base.UpdateSizeAndScale(dpiScale, newLocation);

            docViewerCtrl.SetScaleFactor(CurrentWindowScaleFactor, GetSystemDpiScale());
        }
    }
}
