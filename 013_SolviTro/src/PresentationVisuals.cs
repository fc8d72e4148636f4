/*
 * Wraps an overlay window that is created and shown at construction, and connects board input to
 * it only once the window reports Loaded. On load, a helper is built for the parent window and
 * registers a child pane and the overlay handle. Its contact and pointer-type callbacks are queued
 * onto the overlay's dispatcher, and overlay gestures and tool changes are re-raised to this
 * class's subscribers. Other members forward to the overlay only when it exists, converting
 * coordinates by dividing or multiplying by PowerPointGeometry.dpiX and dpiY.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SBSDKUtilities;
using VellaNia;
using DraveZo;
using DraveZo.SBSDK;
using SMARTInkSDK;
using VellaNia.Events;

using System.Diagnostics;

namespace SolviTro
{
    partial class PresentationVisuals
    {
        //************** <PropertyChanged>
        public bool ContextMenuShowing { get; set; }
        //************** </PropertyChanged>

        //************** <Fields>
        private DefaultOverlayWindow _acetate;
        /// <summary>
        /// Shared state: the overlay receives it at construction, and this class toggles inking on
        /// it and passes pointer tool changes into it.
        /// </summary>
        private PresentationToolSource _toolSource;

        private IntPtr _hWndParent;
        private bool _bIsOffice2007;
        private bool _bIsOffice2013;
        private bool _readingMode;
        private bool _hasAttachedBoard;
        private int _boardId;
        /// <summary>
        /// Set under _syncLoadedHandler when the overlay loads, so handlers added later through
        /// Loaded are called at once.
        /// </summary>
        private bool _bAcetateLoaded = false;
        /// <summary>
        /// Null until the overlay has loaded; the scaling and display-change methods check for
        /// that, and Reset reaches ResetSBSDK only when the overlay IsLoaded.
        /// </summary>
        private PresentationSBSDKHelper helper;
        //************** </Fields>

        //************** <Events>
        private event System.EventHandler _loadedEvent;
        /// <summary>
        /// Guards _loadedEvent together with _bAcetateLoaded, so a subscriber added while the
        /// overlay is loading is called exactly once: either by the add accessor or by
        /// _component_Loaded.
        /// </summary>
        private object _syncLoadedHandler = new object();
        internal event VellaNia.Events.GestureHandler Gesture;
        internal event SBSDKUtilities.ToolChangeEventHandler ToolChanged;
        //************** </Events>

        //************** <Constructor>
        internal PresentationVisuals(IntPtr hWndParent, bool bIsOffice2007, bool bIsOffice2013, bool readingMode, bool hasAttachedBoard, int boardId)
        {
            _hWndParent = hWndParent;
            _bIsOffice2007 = bIsOffice2007;
            _bIsOffice2013 = bIsOffice2013;
            _readingMode = readingMode;
            _hasAttachedBoard = hasAttachedBoard;
            _boardId = boardId;
            _toolSource = new PresentationToolSource();
            // If creating or showing the overlay throws, the exception is only logged and _acetate
            // may be left null, which is why the other members test it.
            try
            {
                _acetate = new DefaultOverlayWindow(_toolSource, null, null, false, false, true);
                // Subscribed before Show, so the window's Loaded is not raised before the handler
                // is attached.
                _acetate.Loaded += _component_Loaded;
                _acetate.Show();
            }
            catch (Exception ex)
            {
                Log("PresentationVisuals - Exception of type {0}, with Message {1}", ex != null ? ex.GetType().ToString() : "none", ex != null && ex.Message != null ? ex.Message : "null");
                Log("Stack {0}", ex.StackTrace);
            }
        }
        //************** </Constructor>

        //************** <Methods>
        private void Log(string fmt, params object[] args)
        {
            Trace.WriteLine(String.Format(fmt, args));
        }

        /// <summary>
        /// Late subscribers are not lost: add calls the new handler immediately, with null
        /// arguments, if the overlay has already loaded.
        /// </summary>
        internal event EventHandler Loaded
        {
            add
            {
                lock (_syncLoadedHandler)
                {
                    _loadedEvent += value;
                    if (_bAcetateLoaded)
                    {
                        value(this, null);
                    }
                }
            }
            remove
            {
                _loadedEvent -= value;
            }
        }

        /// <summary>
        /// The sender check means only the overlay's own Loaded sets the flag, starts the board
        /// helper and hooks gestures. Loaded is then raised to every current subscriber while still
        /// holding the lock.
        /// </summary>
        private void _component_Loaded(object sender, RoutedEventArgs e)
        {
            lock (_syncLoadedHandler)
            {
                if (sender is DefaultOverlayWindow)
                {
                    _bAcetateLoaded = true;
                    InitSBSDKForAcetate();
                    _acetate.Gesture += _acetate_Gesture;
                }

                if (_bAcetateLoaded && _loadedEvent != null)
                {
                    _loadedEvent(this, null);
                }
            }
        }

        void _acetate_Gesture(object sender, GestureEventArgs e)
        {
            if (Gesture != null)
            {
                Gesture(sender, e);
            }
        }


        internal void SetInkingEnabled(bool bEnable)
        {
            _toolSource.IsInkingAllowed = bEnable;
        }

        /// <summary>
        /// Refreshes the helper's attached board list after the window moves; before the overlay
        /// has loaded this does nothing.
        /// </summary>
        internal void UpdateSBSDKScaling()
        {
            if (helper != null)
            {
                DraveZo.Logger.Log(LogLevel.DEBUG,
                                        "PresentationVisuals:UpdateSBSDKScaling",
                                        "Updating SBSDK scale factors for window reposition");
                helper.UpdateAttachedBoardList();
            }
        }

        internal void UpdateBoardsOnDisplayChange()
        {
            if (helper != null)
            {
                helper.ResetForDisplayChange();
            }
        }

        /// <summary>
        /// Acts only on a loaded overlay: it disconnects and closes the helper first, then sets
        /// OverlayClosing before Close.
        /// </summary>
        internal void Reset()
        {
            if (_acetate != null && _acetate.IsLoaded)
            {
                ResetSBSDK();
                _acetate.OverlayClosing = true;
                _acetate.Close();
            }
        }

        /// <summary>
        /// IntPtr.Zero when the overlay could not be created.
        /// </summary>
        internal IntPtr AcetateHandle
        {
            get
            {
                if (_acetate == null)
                {
                    return IntPtr.Zero;
                }

                return _acetate.DefaultOverlayHandle;
            }
        }

        internal VellaNia.DefaultOverlayWindow Acetate
        {
            get
            {
                return _acetate;
            }
        }

        internal bool HasAttachedBoard
        {
            set
            {
                _hasAttachedBoard = value;
            }
        }

        /// <summary>
        /// Maps annotations from the old geometry to the new one, because Matrix.Translate and
        /// Scale append: p becomes (p - prevTopLeft) * (newScale / prevScale) + newTopLeft.
        /// Example: prev TopLeft (100,50) with Scale 1 and new TopLeft (200,100) with Scale 2 send
        /// point (110,60) to (10,10), then (20,20), then (220,120).
        /// </summary>
        internal void TransformAnnotationsForGeometry(PresentationState.PresentationGeometry prevGeometry,
                                                      PresentationState.PresentationGeometry geo)
        {
            var transform = new System.Windows.Media.Matrix();
            transform.Translate(-prevGeometry.TopLeft.X, -prevGeometry.TopLeft.Y);
            transform.Scale(geo.Scale / prevGeometry.Scale, geo.Scale / prevGeometry.Scale);
            transform.Translate(geo.TopLeft.X, geo.TopLeft.Y);
            if (_acetate != null)
            {
                Acetate.TransformAnnotations(transform);
            }
        }

        /// <summary>
        /// Incoming points are divided by dpiX/dpiY into ink points, the inverse of the multiply in
        /// GetAllStrokes. The identity matrix adds no further transform, and the dash array is
        /// copied only when the stroke has one, otherwise null is passed.
        /// </summary>
        internal void AddStroke(Stroke stroke)
        {
            if (_acetate != null && Acetate != null)
            {
                List<System.Windows.Point> convertDPIscalePoints = new List<Point>(stroke.Points);
                IEnumerable<InkPoint> points =
                    VellaNia.Extensions.ToInkPointsWithDivide(convertDPIscalePoints, PowerPointGeometry.dpiX, PowerPointGeometry.dpiY);
                DoubleCollection dasharray = null;

                if (stroke.DashArray != null)
                {
                    dasharray = new DoubleCollection(stroke.DashArray);
                }

                Acetate.AddStroke(stroke.Color, stroke.StrokeWidth, false,
                                  stroke.Highlighter, points,
                                  System.Windows.Media.Matrix.Identity, dasharray);
            }

        }

        internal void ResetParentWindow(IntPtr hWndParent)
        {
            _hWndParent = hWndParent;
        }

        /// <summary>
        /// The rect is divided by the DPI factors and truncated to int; for example, Left 150 with
        /// dpiX 1.5 gives 100.
        /// </summary>
        internal void SetToolBarLocation(Rect rect, bool allowInkTools)
        {
            if (_acetate != null)
            {
                _acetate.SetWindowPosition((int)(rect.Left / PowerPointGeometry.dpiX),
                                           (int)(rect.Top / PowerPointGeometry.dpiY),
                                           (int)(rect.Width / PowerPointGeometry.dpiX),
                                           (int)(rect.Height / PowerPointGeometry.dpiY), false);
            }
        }

        internal void ClearInk()
        {
            if (_acetate != null)
            {
                _acetate.ClearAll();
            }
        }

        internal void ConfigureAcetate(OverlayOptions opts)
        {
            if (_acetate != null)
            {
                _acetate.Configure(opts);
            }
        }

        /// <summary>
        /// Matches the signatures of the consumer's OnContactDown, OnContactMove and OnContactUp,
        /// so one variable can hold any of them for BeginInvoke.
        /// </summary>
        private delegate void ContactHandlerDelegate(int hWnd, int contactId, System.Windows.Point pt, System.Windows.Size size);

        /// <summary>
        /// Called from _component_Loaded under the lock. The child with class paneClassDC is looked
        /// up before the helper is created; it is registered only if found, and the overlay handle
        /// is always registered.
        /// </summary>
        private void InitSBSDKForAcetate()
        {
            IntPtr child = NativeInterop.GetInstance(null).FindWindowEx(_hWndParent, IntPtr.Zero, "paneClassDC", null); // PowerPoint window.
            helper = new PresentationSBSDKHelper(_hWndParent);
            helper.Contact += helper_Contact;
            helper.PointerTypeChanged += helper_PointerTypeChanged;
            helper.Init(); // Setup up the default window.

            if (child != IntPtr.Zero)
            {
                helper.RegisterWindow(child);
            }

            helper.RegisterWindow(_acetate.DefaultOverlayHandle);

            // The board is looked up by the _boardId given at construction.
            double boardWidth = helper.GetBoardWidthCM(_boardId);
            Rect boardRect = helper.GetBoardRect(_boardId);

            // use correct logical/physical Acetate scaling.
            if (Constants.GetWin8DPIScaling(null) == 0)
            {
                boardRect = boardRect.DivideByDPI();
            }

            // Gesture scale is set only for a non-empty rect with positive width and a positive
            // board width, so an unknown board leaves gesture scaling unchanged.
            if (!boardRect.IsEmpty && boardRect.Width > 0 && boardWidth > 0)
            {
                _acetate.SetScaleForGestures(boardWidth, boardRect);
            }
        }

        /// <summary>
        /// Requires helper to be set, which holds once the overlay has loaded.
        /// </summary>
        private void ResetSBSDK()
        {
            helper.Disconnect();
            helper.Close();
        }

        /// <summary>
        /// Board contacts on the registered windows go to the overlay's consumer, on the overlay's
        /// dispatcher, as down, move or up by their state.
        /// </summary>
        void helper_Contact(int hWnd, ContactType iState, int lTimeStamp, int iId, float fX, float fY, float fVelocityX, float fVelocityY, float fWidth, float fHeight, float fPCAAngle, float fIntensity, float fPCAWidth, float fPCAHeight)
        {
            if (Acetate != null)
            {
                SBSDKConsumer consumer = Acetate.EventConsumer;
                // Up is the default, so any state other than down or move is delivered as up. Only
                // hWnd, the id, the position and the PCA width and height are passed on;
                // timestamp, velocity, angle and intensity are dropped.
                ContactHandlerDelegate handler = consumer.OnContactUp;
                if (iState == ContactType.SBCSDK_CONTACT_DOWN)
                    handler = consumer.OnContactDown;
                else if (iState == ContactType.SBCSDK_CONTACT_MOVE)
                    handler = consumer.OnContactMove;

                // BeginInvoke queues the handler on the overlay's dispatcher, so it runs on that
                // thread after this callback returns.
                Acetate.Dispatcher.BeginInvoke(handler, hWnd, iId, new Point(fX, fY), new Size(fPCAWidth, fPCAHeight));
            }
        }

        void helper_PointerTypeChanged(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            if (Acetate != null)
            {
                // Queued the same way as contacts, so the tool source and ToolChanged subscribers
                // are reached on the overlay's dispatcher.
                Acetate.Dispatcher.BeginInvoke(new ToolChangeEventHandler(helper_PointerTypeChangedInv),
                                               boardId, pointerId, tool, inputTypes);
            }
        }

        void helper_PointerTypeChangedInv(int boardId, int pointerId, InkTool tool, params InputType[] inputTypes)
        {
            // The tool source is updated before ToolChanged is raised.
            _toolSource.helper_PointerTypeChanged(boardId, pointerId, tool, inputTypes);
            if (ToolChanged != null)
            {
                ToolChanged(boardId, pointerId, tool, inputTypes);
            }
        }
        #region UndoUtility methods

        /// <summary>
        /// Builds an undo snapshot from every stroke id on the overlay. Null strokes and MagicInk
        /// strokes are skipped, so strokeIds can list more ids than there are strokes returned.
        /// Without an overlay the method returns null and an empty id list, whereas an overlay with
        /// no strokes yields an empty list.
        /// </summary>
        internal List<SMARTInkSDK.Stroke> GetAllStrokes(out List<int> strokeIds)
        {
            List<SMARTInkSDK.Stroke> strokes = new List<SMARTInkSDK.Stroke>();

            if (Acetate != null)
            {
                strokeIds = Acetate.GetAllStrokeIds();

                foreach (int strokeId in strokeIds)
                {
                    VellaNia.InkBase stroke = Acetate.GetStroke(strokeId);

                    if (stroke != null && !(stroke is VellaNia.MagicInk))
                    {
                        int actionGroup = Acetate.GetGroupForStroke(stroke);
                        // Points are multiplied by dpiX/dpiY, reversing the division done in
                        // AddStroke.
                        List<Point> points =
                            new List<Point>(VellaNia.Extensions.ToPointsWithMultiply(stroke.TransformedPoints,
                            PowerPointGeometry.dpiX, PowerPointGeometry.dpiY));

                        // Opacity is folded into alpha and truncated by the byte cast; for
                        // example, Opacity 0.5 gives 127.5, which becomes 127.
                        Color clr = Color.FromArgb((byte)(stroke.Opacity * 255f), stroke.Color.R, stroke.Color.G, stroke.Color.B);
                        // Only Ink strokes supply a dash list; every other kind gets null.
                        List<double> dasharray = stroke is VellaNia.Ink ? (stroke as VellaNia.Ink).DashArrayList : null;

                        strokes.Add(
                            SMARTInkSDK.Stroke.FromData(stroke.Id,
                                                        actionGroup,
                                                        clr,
                                                        stroke.PenWidth,
                                                        stroke is VellaNia.Highlighter,
                                                        stroke is VellaNia.CalligraphicInk,
                                                        points,
                                                        dasharray));
                    }
                }
            }
            else
            {
                strokeIds = new List<int>();
                return null;
            }

            return strokes;
        }
        #endregion UndoUtility methods

        //************** </Methods>
    }
}
