/*
 * Watches window events from other processes through four WinEvent hooks. Location and reorder
 * callbacks queue the window's rectangle and signal a background thread. That thread drains the
 * queue, finds the boards those rectangles touch, and picks each board's dominant window. It
 * raises OnWindowChanged when that window differs from the last one recorded for the board.
 * Foreground and minimize-end events raise OnFocusChanged straight from the callback. Shutdown
 * unhooks, signals the thread and waits briefly for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using InkToolbars;
using DraveZo;
using DraleRix;
using Monitor = System.Threading.Monitor;

namespace InkToolbars.Tracker
{
    public class ToolbarWindowTracker
    {
        private delegate void WindowPositonChangeHandlerDelegate(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime);

        public event WindowChanged OnWindowChanged;
        public event FocusChange OnFocusChanged;

        /// <summary>
        /// Auto-reset, so several Set calls made before the worker wakes collapse into a single
        /// pass, which drains everything queued by then.
        /// </summary>
        AutoResetEvent _threadSignal = new AutoResetEvent(false);
        Thread _toolbarTrackerThread;
        bool _terminateThread = false;
        ManualResetEvent _threadExited = new ManualResetEvent(false);
        /// <summary>
        /// Guards _windowsQueue, which hook callbacks fill and the worker thread empties.
        /// </summary>
        object _queueLock = new object();
        List<Rect> _windowsQueue = new List<Rect>();

        /// <summary>
        /// Held in fields so the garbage collector does not reclaim the delegates while native
        /// hooks still call them.
        /// </summary>
        private NativeInteropDefinitions.WinEventDelegateProc _positionChangeDelegate;
        private NativeInteropDefinitions.WinEventDelegateProc _orderChangeDelegate;
        private NativeInteropDefinitions.WinEventDelegateProc _focusChangeDelegate;
        private NativeInteropDefinitions.WinEventDelegateProc _minimizeEndDelegate;
        private IntPtr _hEventHook = IntPtr.Zero;
        private IntPtr _hEventHook2 = IntPtr.Zero;
        private IntPtr _hEventHook3 = IntPtr.Zero;
        private IntPtr _hEventHook4 = IntPtr.Zero;
        /// <summary>
        /// Minimum score from CheckWindowFromPoints a window needs before it can count as a board's
        /// active window.
        /// </summary>
        private int TRACKER_THRESHOLD = 45;
        /// <summary>
        /// Last active window reported per board number; touched only by the worker thread.
        /// </summary>
        private Dictionary<int, IntPtr> _lastWindow = new Dictionary<int, IntPtr>();

        public ToolbarWindowTracker()
        {
            ListenToWindowsPositionChanges();

            _toolbarTrackerThread = new Thread(ToolbarWindowThread);
            _toolbarTrackerThread.IsBackground = true;
            _toolbarTrackerThread.Start();
        }

        /// <summary>
        /// Shutdown the window tracking thread.
        /// </summary>
        public void Shutdown()
        {
            // Unhook the windows event hooks.            
            NativeInterop.GetInstance().UnhookWinEvent(_hEventHook);
            NativeInterop.GetInstance().UnhookWinEvent(_hEventHook2);
            NativeInterop.GetInstance().UnhookWinEvent(_hEventHook3);
            NativeInterop.GetInstance().UnhookWinEvent(_hEventHook4);

            // Notify the worker thread we want to shutdown, then wait for it to exit.
            _terminateThread = true;
            // The signal wakes the worker from WaitOne so it can see the flag and leave its loop.
            _threadSignal.Set();

            try
            {
                // Waits at most one second for the worker to finish; after a timeout Shutdown
                // returns anyway.
                _threadExited.WaitOne(1000);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// To listen to window position changes
        /// </summary>
        private void ListenToWindowsPositionChanges()
        {
            // Location and reorder share one handler, which feeds the worker queue; foreground and
            // minimize-end go to handlers that raise OnFocusChanged.
            _orderChangeDelegate = new NativeInteropDefinitions.WinEventDelegateProc(this.WinEventHandlerObject);
            _positionChangeDelegate = new NativeInteropDefinitions.WinEventDelegateProc(this.WinEventHandlerObject);
            _focusChangeDelegate = new NativeInteropDefinitions.WinEventDelegateProc(this.FocusEventHandlerObject);
            _minimizeEndDelegate = new NativeInteropDefinitions.WinEventDelegateProc(this.MinimizeEndEventHandlerObject);

            // Each hook covers one event type from every process except this one; out-of-context
            // callbacks arrive on the thread that installed the hook, which needs a message loop
            // to receive them.
            _hEventHook = NativeInterop.GetInstance().SetWinEventHook(NativeInterop.EVENT_OBJECT_LOCATIONCHANGE, NativeInterop.EVENT_OBJECT_LOCATIONCHANGE, IntPtr.Zero,
                                  _positionChangeDelegate, 0, 0, NativeInterop.WINEVENT_OUTOFCONTEXT | NativeInterop.WINEVENT_SKIPOWNPROCESS);

            _hEventHook2 = NativeInterop.GetInstance().SetWinEventHook(NativeInterop.EVENT_OBJECT_REORDER, NativeInterop.EVENT_OBJECT_REORDER, IntPtr.Zero,
                                  _orderChangeDelegate, 0, 0, NativeInterop.WINEVENT_OUTOFCONTEXT | NativeInterop.WINEVENT_SKIPOWNPROCESS);

            _hEventHook3 = NativeInterop.GetInstance().SetWinEventHook(NativeInterop.EVENT_SYSTEM_FOREGROUND, NativeInterop.EVENT_SYSTEM_FOREGROUND, IntPtr.Zero,
                                 _focusChangeDelegate, 0, 0, NativeInterop.WINEVENT_OUTOFCONTEXT | NativeInterop.WINEVENT_SKIPOWNPROCESS);

            _hEventHook4 = NativeInterop.GetInstance().SetWinEventHook(NativeInterop.EVENT_SYSTEM_MINIMIZEEND, NativeInterop.EVENT_SYSTEM_MINIMIZEEND, IntPtr.Zero,
                    _minimizeEndDelegate, 0, 0, NativeInterop.WINEVENT_OUTOFCONTEXT | NativeInterop.WINEVENT_SKIPOWNPROCESS);
        }

        /// <summary>
        /// Picks the window with the highest score, at least TRACKER_THRESHOLD, among those not
        /// excluded for the board. Example: scores A 30, B 60, C 50 give B, as A falls below the
        /// threshold; on a tie the window seen first is kept, since only a strictly larger score
        /// replaces it. Zero means no window qualified.
        /// </summary>
        private IntPtr FindWindowInMonitor(Rect boardRect)
        {
            /// Get all the windows intersecting that board and check the windows
            /// Depend on the intersection and z-order we have to find active window for 
            /// dual and single monitor if we have multiple windows on one monitor.
            /// 

            Dictionary<IntPtr, int> winodws = Utils.CheckWindowFromPoints(boardRect);
            IntPtr retWin = IntPtr.Zero; //active window
            int maxCount = 0;

            foreach (var item in winodws.Keys)
            {
                if (!Utils.ExcludeWindow(item, boardRect) && winodws[item] >= TRACKER_THRESHOLD)
                {
                    if (winodws[item] > maxCount)
                    {
                        retWin = item;
                        maxCount = winodws[item];
                    }
                }
            }

            return retWin;
        }

        /// <summary>
        /// Board numbers the rectangle touches, or an empty list when BoardInfo has no instance
        /// yet.
        /// </summary>
        List<int> GetAttachedBoardList(Rect windowRect)
        {
            if (BoardInfo.GetInstance() != null)
            {
                return BoardInfo.GetInstance().WindowLocation(windowRect);
            }
            else
            {
                return new List<int>();
            }
        }


        /// <summary>
        /// Resolves the active window of every board the moved window touches and raises
        /// OnWindowChanged for each, without the per-board comparison the worker thread applies.
        /// </summary>
        private void WindowPositonChangeHandler(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            /// Find the windows by checking the points in-out at a fixed intervals
            /// 

            /// We have already received signal from window a move range.
            /// find out which window has moved and which monitor that belongs
            /// to and find the active window by comparing different threasholds
            ///   
            Rect windowRect = NativeInteropHelpers.GetWindowRectEx(hWnd);
            List<int> boardList = GetAttachedBoardList(windowRect);

            foreach (int monitor in boardList)
            {
                Rect monitorRect = Utils.GetBoardRect(monitor);
                IntPtr wnd = FindWindowInMonitor(monitorRect);

                if (OnWindowChanged != null && wnd != IntPtr.Zero)
                {
                    OnWindowChanged(monitor, wnd);
                }
            }
        }  

        /// <summary>
        /// Merges a rectangle into the first queued one it intersects, or appends it. Example:
        /// queued (0,0,100,100) and new (50,50,100,100) become (0,0,150,150). Queued entries are
        /// not re-merged with each other after growing.
        /// </summary>
        private void AddToQueue(Rect rect)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(_queueLock, ref lockTaken);

                for (int i = 0; i < _windowsQueue.Count; i++)
                {
                    Rect r = _windowsQueue[i];
                    if (r.IntersectsWith(rect))
                    {
                        // Rect is a struct, so the union changes a copy that has to be written
                        // back into the list.
                        r.Union(rect);
                        _windowsQueue[i] = r;
                        return;
                    }
                }

                _windowsQueue.Add(rect);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_queueLock);
                }
            }
        }

        /// <summary>
        /// Union of the board numbers all the rectangles touch, so a board hit by several windows
        /// is examined once per pass.
        /// </summary>
        HashSet<int> GetAttachBoardLists(List<Rect> windows)
        {
            HashSet<int> retSet = new HashSet<int>();

            foreach(var w in windows)
            {
                List<int> boardList = GetAttachedBoardList(w);
                retSet.UnionWith(boardList);
            }          

            return retSet;
        }

        /// <summary>
        /// Reports the new foreground window on the hook's thread, bypassing the worker queue.
        /// </summary>
        private void FocusEventHandlerObject(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (hWnd != IntPtr.Zero)
            {

                if (OnFocusChanged != null)
                {
                    OnFocusChanged(hWnd);
                }
            }
        }

        /// <summary>
        /// Only the window's rectangle at event time is queued, so the worker later works from
        /// position rather than handle.
        /// </summary>
        private void WinEventHandlerObject(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            if (hWnd == IntPtr.Zero)
            {
                return;
            }

            Rect winRect = NativeInteropHelpers.GetWindowRectEx(hWnd);

            // Use a work thread so that most of the work is not being done on the main thread.
            AddToQueue(winRect);
            _threadSignal.Set();
        }

        /// <summary>
        /// Raises OnFocusChanged for a window restored from minimized, like a foreground change.
        /// </summary>
        public void MinimizeEndEventHandlerObject(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime)
        {
            //app/others not maximised but shifted to other monitor
            Rect winRect = NativeInteropHelpers.GetWindowRectEx(hWnd);
            if (hWnd == IntPtr.Zero)
            {
                return;
            }            

            if (OnFocusChanged != null)
            {
                OnFocusChanged(hWnd);
            }
        }         

        /// <summary>
        /// Each wake handles one snapshot of the queue; rectangles queued during processing are
        /// picked up on the next signal.
        /// </summary>
        private void ToolbarWindowThread ()
        {
            // Outer loop, we loop until we're signalled to kill the thread.
            while (!_terminateThread)
            {
                _threadSignal.WaitOne();       

                if (_terminateThread)
                {
                    break;
                }

                // First, Get the queue and reset...
                List<Rect> windows;
                bool lockTaken = false;

                try
                {
                    Monitor.Enter(_queueLock, ref lockTaken);

                    // The queue is copied and cleared under the lock so the slow board scan runs
                    // without holding it and callbacks wait only for the copy.
                    windows = new List<Rect>(_windowsQueue);
                    _windowsQueue.Clear();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_queueLock);
                    }
                }

                HashSet<int> boardList = GetAttachBoardLists(windows);

                foreach (int monitor in boardList)
                {
                    Rect monitorRect = Utils.GetBoardRect(monitor);
                    // Boards where no window qualifies yield zero and raise nothing, and their
                    // last recorded window is left as it was.
                    IntPtr wnd = FindWindowInMonitor(monitorRect);

                    // OnWindowChanged is raised when the board's active window differs from the
                    // one last seen there, or the board has none recorded yet.
                    if (OnWindowChanged != null && wnd != IntPtr.Zero)
                    {
                        if (_lastWindow.ContainsKey(monitor))
                        {
                            if (_lastWindow[monitor] != wnd && !IntPtr.Equals(_lastWindow[monitor], IntPtr.Zero))
                            {
                                Utils.DebugDump("Window changed from : "
                                    + _lastWindow[monitor] + " to " + wnd);
                            }
                        }

                        if (!_lastWindow.ContainsKey(monitor) || _lastWindow[monitor] != wnd)
                        {
                            OnWindowChanged(monitor, wnd);
                        }

                        // Records the window even when no event was raised, keeping the map
                        // current for the next comparison.
                        if(!_lastWindow.ContainsKey(monitor))
                        {
                            _lastWindow.Add(monitor, wnd);
                        }
                        else
                        {
                            _lastWindow[monitor] = wnd;
                        }
                    }
                }
            }

            _threadExited.Set();
        }
    }
}
