/*
 * Starts the ink program as a single instance and routes command lines to it. A named mutex
 * decides whether this process is the first. A later process writes its arguments to a named pipe
 * and exits. The first process reads each connection on a background loop and queues the arguments
 * onto the dispatcher for SignalExternalCommandLineArgs. Start-up builds the connector, the
 * overlay manager and the two toolbar controllers in dependency order. Exit shuts them down only
 * if that start-up happened.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using DraleRix;
using DraveZo;
using InkToolbars;
using SnapShot;

namespace InkProgram
{
    /// <summary>
    /// The ink program: connects to the boards, creates the overlay manager and the toolbars, and
    /// shuts them down on exit. One instance runs; a second one hands its command line to it and
    /// ends. Commands: /capture [Rectangle|Window|Display|Freehand] [display] opens the capture
    /// window, /note opens a note at the mouse pointer, /toggletoolbar [board] toggles the pen
    /// toolbar of that board's display, /showtoolbars and /hidetoolbars show or hide all of them,
    /// -hidefinger (the finger toolbar's close) hides the finger toolbars. The first start's
    /// command runs after the toolbars' start-up pass, which would otherwise undo it.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// One string names both the mutex and the pipe, so the instance check and the pipe traffic
        /// always meet.
        /// </summary>
        private const string InstanceName = "InkProgram.SingleInstance";

        private Mutex _instanceMutex;
        private Window _eventWindow;
        private SBSDKConnector _connector;
        private OverlayManager _overlayManager;
        private ToolbarController _toolbarController;
        private FullScreenToolbarController _fullScreenToolbarController;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool firstInstance;
            // With initiallyOwned true, only the process that creates the mutex owns it; a later
            // process gets firstInstance false and does not own it.
            _instanceMutex = new Mutex(true, InstanceName, out firstInstance);
            if (!firstInstance)
            {
                SendToFirstInstance(e.Args);
                // Shutdown runs Application_Exit, which returns at once because _overlayManager is
                // still null, so the unowned mutex is never released here.
                Shutdown();
                return;
            }

            Logger.Init("InkProgram", string.Join(" ", e.Args));
            MainThreadInvoker.Init();
            DPIUtils.Init();

            // The board driver reports to a window of this program; it is never shown.
            _eventWindow = new Window { ShowInTaskbar = false, WindowStyle = WindowStyle.None, Width = 0, Height = 0 };
            // EnsureHandle creates the window handle without showing the window, and the driver
            // needs that handle.
            IntPtr hWndEvents = new WindowInteropHelper(_eventWindow).EnsureHandle();
            _connector = new SBSDKConnector();
            _connector.Init(hWndEvents);

            _overlayManager = new OverlayManager(_connector);
            _toolbarController = new ToolbarController(_overlayManager);
            // The full-screen controller takes both earlier objects, and SetFullScreenController
            // then closes the cycle back to the toolbar controller.
            _fullScreenToolbarController = new FullScreenToolbarController(_overlayManager, _toolbarController);
            _toolbarController.SetFullScreenController(_fullScreenToolbarController);
            // Start may handle the current foreground window at once, and that calls into both
            // toolbar controllers, so both must be fully wired first.
            _overlayManager.Start(_toolbarController, _fullScreenToolbarController);
            // Set only after Start has subscribed the overlay manager to the connector's tool
            // changes.
            _connector.Ready = true;
            _toolbarController.CheckNoBoardsAttached();
            SystemEvents.DisplaySettingsChanging += SystemEvents_DisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            // Runs for the life of the process and serves one later instance per connection.
            Task.Run(() => ListenToOtherInstances());
            EventHandler runArgs = null;
            // The handler first removes itself, so the start-up command runs only on the first
            // ToolbarsShown; runArgs is declared null first so the lambda can refer to itself.
            runArgs = (s, a) => { _toolbarController.ToolbarsShown -= runArgs; SignalExternalCommandLineArgs(e.Args); };
            _toolbarController.ToolbarsShown += runArgs;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // A later instance that shut down during start-up never created these objects.
            if (_overlayManager == null)
                return;
            SystemEvents.DisplaySettingsChanging -= SystemEvents_DisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            _overlayManager.Shutdown();
            _fullScreenToolbarController.Shutdown();
            _toolbarController.Shutdown();
            _connector.Shutdown();
            _instanceMutex.ReleaseMutex();
        }

        /// <summary>Runs the command line of this or a later instance.</summary>
        public Task<bool> SignalExternalCommandLineArgs(IList<string> args)
        {
            // Every branch checks args.Count > 0, so an empty or unknown command line does nothing
            // and still returns true.
            if (args.Count > 0 && string.Equals(args[0], "/capture", StringComparison.OrdinalIgnoreCase))
            {
                ScreenCaptureLib.CaptureType captureType;
                // Enum.TryParse ignores case. For "/capture window 2" the type is Window and
                // DisplayId is "2". A missing or unparsable type stores null.
                Properties[SnapShotWindow.CaptureType] = args.Count > 1 && Enum.TryParse(args[1], true, out captureType) ? (object)captureType : null;
                Properties["DisplayId"] = args.Count > 2 ? args[2] : null;
                new SnapShotWindow().Show();
            }
            else if (args.Count > 0 && string.Equals(args[0], "/note", StringComparison.OrdinalIgnoreCase))
            {
                _overlayManager.OpenNote(-5, NativeInteropHelpers.GetMouseLocationEx());
            }
            else if (args.Count > 0 && string.Equals(args[0], "/toggletoolbar", StringComparison.OrdinalIgnoreCase))
            {
                int boardId;
                // An absent or non-numeric board leaves BoardNumber at its earlier value.
                if (args.Count > 1 && int.TryParse(args[1], out boardId))
                    CommandLineProperty.BoardNumber = boardId;
                _toolbarController.OnToggleToolbarVisibility(ToolbarType.Generic);
            }
            else if (args.Count > 0 && (string.Equals(args[0], "/showtoolbars", StringComparison.OrdinalIgnoreCase)
                || string.Equals(args[0], "/hidetoolbars", StringComparison.OrdinalIgnoreCase)))
            {
                _toolbarController.OnSetToolbarVisibility(ToolbarType.Generic, string.Equals(args[0], "/showtoolbars", StringComparison.OrdinalIgnoreCase), true);
            }
            else if (args.Count > 0 && string.Equals(args[0], "-hidefinger", StringComparison.OrdinalIgnoreCase))
            {
                _toolbarController.OnSetToolbarVisibility(ToolbarType.Finger, false, true);
            }
            return Task.FromResult(true);
        }

        private void SystemEvents_DisplaySettingsChanging(object sender, EventArgs e)
        {
            _toolbarController.DisplaySettingsChanging();
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            _toolbarController.DisplaySettingsChanged();
        }

        private static void SendToFirstInstance(string[] args)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", InstanceName, PipeDirection.Out))
            {
                // Waits up to 5000 ms for the first instance's listener; if none answers, Connect
                // throws TimeoutException.
                pipe.Connect(5000);
                using (StreamWriter writer = new StreamWriter(pipe))
                {
                    // The arguments are joined with '\n', so ["/capture","Window"] is sent as
                    // "/capture\nWindow". Disposing the writer flushes it and closes the pipe,
                    // which ends the reader's ReadToEnd.
                    writer.Write(string.Join("\n", args));
                }
            }
        }

        /// <summary>Takes the command lines of later instances, one per connection.</summary>
        private void ListenToOtherInstances()
        {
            while (true)
            {
                // A fresh server stream is made for each connection, so later instances are
                // handled one at a time.
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(InstanceName, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    string text = new StreamReader(pipe).ReadToEnd();
                    // Splitting an empty string would give one empty argument, so empty text
                    // becomes an empty array instead.
                    string[] args = text.Length == 0 ? new string[0] : text.Split('\n');
                    // BeginInvoke runs the command on the UI thread, and the pipe loop goes back
                    // to waiting without waiting for it.
                    Dispatcher.BeginInvoke(new Action(() => SignalExternalCommandLineArgs(args)));
                }
            }
        }
    }
}
