using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;
using System.IO;

using DraleRix;
using System.Collections;
using UTAPI;
using DraveZo;
using DraveZo.Tracker;
using VellaNia.Events;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;

namespace VellaNia
{
	public class StrokeAdorner : Adorner, IContextMenuHandlerSource
    {
        private List<Group> m_groups = new List<Group>();

        private Point m_ptContainerOffset = new Point(0, 0);

        private StrokeControl m_strokeControl;

        private DragControl m_dragControl;

        private ContextMenuControl m_contextMenuControl;

        protected Rect m_rectDragHandle;
        protected Rect m_rectContextMenu;
        protected Rect m_rectAdornerBtns;
        protected Rect m_rectParent;

        protected double MinBoundingBoxWidth = 84;
        protected double MinBoundingBoxHeight = 60;

		private Point m_ptLast;
		private DateTime m_ptLastTime;
		private bool m_bInDragging;
		private bool _groupIncludesStamp;

		private double _displayDPI = 1;

		private TextRecognitionController textRecognitionController;
		private ISBSDKToolChanger m_toolChanger;
		private static bool textRecognitionStarted;

        public StrokeControlButtonType ClickedButtonType { get; set; }

		private ITouchMonitor _touchMonitor;

        public StrokeAdorner(InkLayer adornedElement, Group theGroup, ISBSDKToolChanger toolChanger, bool bTextRecognitionAvailable = false, bool bEnableDragControl = true) : base(adornedElement)
        {
            m_groups.Add(theGroup);
			m_toolChanger = toolChanger;
			m_strokeControl = new StrokeControl(bTextRecognitionAvailable);
            m_strokeControl.ButtonClicked += StrokeControl_ButtonClicked;

            _displayDPI = adornedElement.DisplayDPI;

            m_contextMenuControl = new ContextMenuControl(this, _displayDPI);

            if (bEnableDragControl)
            {
                m_dragControl = new DragControl();
                m_dragControl.PreviewMouseDown += m_dragControl_PreviewMouseDown;
                m_dragControl.PreviewMouseMove += m_dragControl_PreviewMouseMove;
                m_dragControl.PreviewMouseUp += m_dragControl_PreviewMouseUp;
                m_dragControl.ContactDown += m_dragControl_ContactDown;
                m_dragControl.ContactMove += m_dragControl_ContactMove;
                m_dragControl.ContactUp += m_dragControl_ContactUp;
            }

            ClickedButtonType = StrokeControlButtonType.None;

            // Walk up to the nearest ancestor Canvas whose name contains "Frame". The ink layer's
            // offset inside it is later subtracted from the visible area. If none is found, the
            // offset stays 0,0.
            Canvas parent = XAMLHelpers.FindParent<Canvas>(adornedElement);
            while (parent != null)
            {
                if (parent.Name != null && parent.Name.Contains("Frame"))
                    break;

                parent = XAMLHelpers.FindParent<Canvas>(parent);
            }
            Point originPoint = new Point(0, 0);
            if (parent != null)
            {
                m_ptContainerOffset = adornedElement.TranslatePoint(originPoint, parent);
            }

            SetGroupIncludesStampFlag();
        }

        public void Init()
		{
			AddLogicalChild(m_strokeControl);
			AddVisualChild(m_strokeControl);

            if (m_dragControl != null)
            {
                AddLogicalChild(m_dragControl);
                AddVisualChild(m_dragControl);
            }

            AddLogicalChild(m_contextMenuControl);
			AddVisualChild(m_contextMenuControl);

			// Positions the child controls straight away from the current bounds instead of
			// waiting for a layout pass.
			ArrangeOverride(this.DesiredSize);
		}

		public void SetTouchMonitor(ITouchMonitor helper)
		{
			_touchMonitor = helper;
		}

		public bool IsContextMenuOpen()
		{
            if (m_contextMenuControl == null)
                return false;

            return m_contextMenuControl.IsVisible;
		}

		public List<Group> Groups
        {
            get
            {
                return m_groups;
            }
        }

        public Rect GetAdornerBounds()
		{
            // With no groups the union stays an empty 0,0,0,0 rect, so the result is the 84x60
            // minimum box centred on the origin.
            Rect rc = new Rect(0, 0, 0, 0);

			int i = 0;
			foreach (Group g in Groups)
			{
				if (i == 0)
					rc = g.TransformedBounds;
				else
				{
					Rect r = g.TransformedBounds;
					rc.Union(r);
				}

				i++;
			}

			// The frame is the union of all group bounds padded by 10 on each side. If that is
			// narrower than 84 or shorter than 60, the raw union is padded evenly up to the
			// minimum instead. For example, a 20x100 union becomes 84x120: 32 on each side
			// horizontally, and the height keeps its 10 padding.
			Rect bBox = Rect.Inflate(rc, 10, 10);
            if (bBox.Width < MinBoundingBoxWidth || bBox.Height < MinBoundingBoxHeight)
			{
				bBox = Rect.Inflate(rc, 
					(Math.Max((MinBoundingBoxWidth - rc.Width), 0) / 2), 
					(Math.Max((MinBoundingBoxHeight - rc.Height), 0) / 2));
			}

			return bBox;
        }
        public void AddGroup(Group theGroup)
        {
            Groups.Add(theGroup);

            SetGroupIncludesStampFlag();
        }
        public void RemoveGroup(Group theGroup)
        {
            if (Groups.Contains(theGroup))
            {
                Groups.Remove(theGroup);
            }

            SetGroupIncludesStampFlag();
		}

        /// <summary>
        /// Recomputed on every group change so the toolbar and the context menu agree on whether
        /// conversion is offered.
        /// </summary>
        public void SetGroupIncludesStampFlag()
        {
			_groupIncludesStamp = false;
			foreach (Group theGroup in Groups)
			{
				foreach (InkBase stroke in theGroup.Strokes)
				{
					if (stroke is Stamp)
					{
						_groupIncludesStamp = true;
						break;
					}
				}

				if (_groupIncludesStamp)
					break;
			}

			if (m_strokeControl != null)
				m_strokeControl.SetGroupIncludesStamp(_groupIncludesStamp);
		}

        public StrokeControlButtonType AdornerButtonsHitTest(Point ptAdorner)
        {
            StrokeControlButtonType ret = StrokeControlButtonType.None;

            ret = m_strokeControl.HitTest(this.TranslatePoint(ptAdorner, m_strokeControl));

            if (ret == StrokeControlButtonType.None && m_dragControl != null && m_dragControl.InputHitTest(this.TranslatePoint(ptAdorner, m_dragControl)) != null)
            {
                ret = StrokeControlButtonType.Drag;
            }

            if (ret == StrokeControlButtonType.None && m_contextMenuControl.InputHitTest(this.TranslatePoint(ptAdorner, m_contextMenuControl)) != null)
            {
                ret = StrokeControlButtonType.ContextMenu;
            }

            return ret;
        }

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			Pen pen = new Pen(Brushes.Black, 1);
			pen.DashStyle = new DashStyle(new double[] { 2, 4 }, 0);

			Pen pen2 = new Pen(Brushes.Black, 1);

			Rect rc = GetAdornerBounds();
			Rect r1 = new Rect(Math.Floor(rc.Left), Math.Floor(rc.Top),
				Math.Ceiling(rc.Width), Math.Ceiling(rc.Height));

			drawingContext.DrawRectangle(null, pen, r1);

			pen2 = new Pen(Brushes.White, 1);
			pen2.DashStyle = new DashStyle(new double[] { 2, 4 }, 0);

			r1.Inflate(-1, -1);

			drawingContext.DrawRectangle(null, pen2, r1);


			if (Groups.Count > 1)
			{
				Pen penGrp3 = new Pen(Brushes.CadetBlue, 1);
				penGrp3.DashStyle = new DashStyle(new double[] { 1, 2 }, 0);

				Pen penGrp4 = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromRgb(140, 140, 140)), 1);
				penGrp4.DashStyle = new DashStyle(new double[] { 1, 2 }, 0);


				foreach (Group g in Groups)
				{
					Rect rc3 = Rect.Inflate(g.TransformedBounds, 5, 5);
					drawingContext.DrawRectangle(null, penGrp3, rc3);

					rc3.Inflate(-1, -1);
					drawingContext.DrawRectangle(null, penGrp4, rc3);
				}
			}
		}

		void m_dragControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.OnMouseDown(e);
        }

        void m_dragControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.OnMouseUp(e);
        }

        void m_dragControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

			m_bInDragging = false;

			Point pt = e.GetPosition(AdornedElement);

			ContactDown(pt, Size.Empty);
		}

		void ContactDown(Point point, Size size, bool bIsMouse = true)
		{
			Rect rect = GetAdornerBounds();

			// Dragging starts only when the press lands inside the drag handle rect computed in
			// ArrangeOverride. Before the first arrange that rect is empty, so no drag can begin.
			Rect r = m_rectDragHandle;

			if (r.Contains(point))
			{
				m_ptLast = point;
				m_ptLastTime = DateTime.Now;
				m_bInDragging = true;
                // Mouse input is captured so moves and the release still arrive when the pointer
                // leaves the handle. Contact input from the drag control is not captured.
                if (bIsMouse)
                {
                    CaptureMouse();
                }
			}
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

			Point ptCurrent = e.GetPosition(AdornedElement);
			ContactMove(ptCurrent, Size.Empty);
		}

		void ContactMove(Point point, Size size)
		{
			if (m_bInDragging)
			{
				if (Groups.Count <= 0)
					return;

				MoveAdornedStrokes(point);
			}
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

			Point pt = e.GetPosition(AdornedElement);
			ContactUp(pt, Size.Empty);
		}

		void ContactUp(Point point, Size size)
		{
			if (m_bInDragging)
			{
				if (Groups.Count <= 0)
					return;

				MoveAdornedStrokes(point);

				m_bInDragging = false;
                ReleaseMouseCapture();

                // Usage events are only logged when running as a 32-bit process (pointer size
                // under 8 bytes); 64-bit processes skip all logging here.
                if (IntPtr.Size < 8)
                {
                    new Event(UTEnum.Events.MOVE_ANNOTATIONS, UTEnum.Methods.M_YOUTUBE)
                        .push(UTEnum.Params.INPUT_MODE, GetContactMode())
                        .push(UTEnum.Params.ANNOTATION_SELECT_COUNT, GetNumberOfAnnotationsSelected().ToString())
                        .log();
                }
			}
		}

		/// <summary>
		/// Contact points arrive in drag-control coordinates and are converted into ink-layer
		/// coordinates, matching the mouse path.
		/// </summary>
		private void m_dragControl_ContactDown(int contactId, Point pt, Size size)
		{
            ContactDown(m_dragControl.TranslatePoint(pt, AdornedElement), size, false);
		}

		private void m_dragControl_ContactMove(int contactId, Point pt, Size size)
		{
			ContactMove(m_dragControl.TranslatePoint(pt, AdornedElement), size);
		}

		private void m_dragControl_ContactUp(int contactId, Point pt, Size size)
		{
			ContactUp(m_dragControl.TranslatePoint(pt, AdornedElement), size);
        }

		private void MoveAdornedStrokes(Point point)
        {
			MoveAdornedStrokes(point.X - m_ptLast.X, point.Y - m_ptLast.Y);
		}

		public void MoveAdornedStrokes(double dx, double dy)
        {
			if (Groups.Count > 0)
			{
				double ptDistance = DraveZo.PointHelper.GetApproxLength(new Point(dx, dy));

				DateTime ptCurrentTime = DateTime.Now;
                // Moves are throttled: a step only applies when the offset from the last applied
                // point exceeds about 3 pixels and more than 20 ms have passed. Smaller or faster
                // moves keep accumulating against m_ptLast, so no motion is lost, just batched.
                if (ptDistance > 3/*pixels of movement*/) 
				{
					double timeDiff = (ptCurrentTime - m_ptLastTime).TotalMilliseconds;
                    if (timeDiff > 20 /*milliseconds*/)
                    {
						Rect rc = GetAdornerBounds();

						InkLayer inkLayer = (InkLayer)AdornedElement;
						System.Windows.Media.Matrix m = new System.Windows.Media.Matrix();

						// The ink layer may shrink dx and dy so the selection stays on the layer.
						// The clamped values must be used both for the transform and for advancing
						// m_ptLast, or the pointer and strokes drift apart.
						inkLayer.WillStrokeBeMovedOut(rc, ref dx, ref dy);
                        m.Translate(dx, dy);

						// m_ptLast advances by the applied offset rather than jumping to the
						// pointer, so any part clamped away is requested again on the next move.
						m_ptLast.X += dx;
						m_ptLast.Y += dy;
						m_ptLastTime = ptCurrentTime;
						foreach (Group g in Groups)
						{
							foreach (InkBase stroke in g.Strokes)
							{
								stroke.ApplyTransform(m);
							}
						}

						InvalidateVisual();
					}
				}
			}
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Rect rcAdorner = GetAdornerBounds();

			// The toolbar's left edge and its vertical centre sit on the frame's bottom-left
			// corner. The drag handle centres on the top-left corner and the context menu on the
			// top-right corner.
			m_rectAdornerBtns = new Rect(rcAdorner.Left - (m_strokeControl.Height / 2), 
				rcAdorner.Bottom - m_strokeControl.Height + (m_strokeControl.Height / 2),
                m_strokeControl.Width, m_strokeControl.Height);

            if (m_dragControl != null)
            {
                m_rectDragHandle = new Rect(rcAdorner.Left - (m_dragControl.Width / 2), rcAdorner.Top - (m_dragControl.Width / 2), m_dragControl.Width, m_dragControl.Height);
            }
			m_rectContextMenu = new Rect(rcAdorner.Right - (m_contextMenuControl.Width / 2),
                                         rcAdorner.Top - (m_contextMenuControl.Height / 2),
                                         m_contextMenuControl.Width, m_contextMenuControl.Height);

			m_strokeControl.Arrange(m_rectAdornerBtns);

            if (m_dragControl != null)
            {
                m_dragControl.Arrange(m_rectDragHandle);
            }

			m_contextMenuControl.Arrange(m_rectContextMenu);

			// Keep adorner icons fully in view
			double actualWidth = ((InkLayer)AdornedElement).Width;
			// An explicit Width or Height takes priority; ActualWidth or ActualHeight is used only
			// when it is unset (NaN).
			if (double.IsNaN(actualWidth))
				actualWidth = ((InkLayer)AdornedElement).ActualWidth;

			double actualHeight = ((InkLayer)AdornedElement).Height;
			if (double.IsNaN(actualHeight))
				actualHeight = ((InkLayer)AdornedElement).ActualHeight;

            // The visible area is the layer size less the offset of the layer inside the enclosing
            // "Frame" canvas. Buttons are kept inside this rect, and the rect is also reused for
            // popup and menu placement.
            Rect rect = new Rect(0, 0, actualWidth - m_ptContainerOffset.X, actualHeight - m_ptContainerOffset.Y);

            m_rectParent = rect;

            // Handles that fall outside the visible area are shifted back inside along the
            // violated edge only. The follow-up checks stop a shifted handle from passing the
            // frame's far side or overlapping the toolbar.
            if (!rect.Contains(m_rectDragHandle))
            {
                if (m_rectDragHandle.Left < rect.Left)
                {
                    m_rectDragHandle.Offset(rect.Left - m_rectDragHandle.Left, 0);

                    // never push drag handle over top of annotation
                    if (m_rectDragHandle.Right > rcAdorner.Right - (m_rectDragHandle.Width / 2))
                    {
                        m_rectDragHandle.Offset(rcAdorner.Right - (m_rectDragHandle.Width / 2) - m_rectDragHandle.Right, 0);
                    }
                }

                if (m_rectDragHandle.Top < rect.Top)
                {
                    m_rectDragHandle.Offset(0, rect.Top - m_rectDragHandle.Top);

                    // never push drag handle over top of annotation
                    if (m_rectDragHandle.Bottom > m_rectAdornerBtns.Top)
                    {
                        m_rectDragHandle.Offset(0, m_rectAdornerBtns.Top - m_rectDragHandle.Bottom);
                    }
                }

                if (m_dragControl != null)
                {
                    m_dragControl.Arrange(m_rectDragHandle);
                }
            }

			if (!rect.Contains(m_rectContextMenu))
			{
				if (m_rectContextMenu.Right > rect.Right)
				{
					m_rectContextMenu.Offset(rect.Right - m_rectContextMenu.Right, 0);

					// never push context menu over top of annotation
					if (m_rectContextMenu.Left < rcAdorner.Left + (m_rectContextMenu.Width / 2))
					{
						m_rectContextMenu.Offset(rcAdorner.Left + (m_rectContextMenu.Width / 2) - m_rectContextMenu.Left, 0);
					}
				}

				if (m_rectContextMenu.Top < rect.Top)
				{
					m_rectContextMenu.Offset(0, rect.Top - m_rectContextMenu.Top);

					// never push context menu over top of annotation
					if (m_rectContextMenu.Bottom > m_rectAdornerBtns.Top)
					{
						m_rectContextMenu.Offset(0, m_rectAdornerBtns.Top - m_rectContextMenu.Bottom);
					}
				}

				m_contextMenuControl.Arrange(m_rectContextMenu);
			}

			if (!rect.Contains(m_rectAdornerBtns))
			{
				if (m_rectAdornerBtns.Left < rect.Left)
				{
					m_rectAdornerBtns.Offset(rect.Left - m_rectAdornerBtns.Left, 0);

					// never push toolbar icons over top of annotation
					if (m_rectAdornerBtns.Right > rcAdorner.Right + (m_rectAdornerBtns.Height / 2))
					{
						m_rectAdornerBtns.Offset(rcAdorner.Right + (m_rectAdornerBtns.Height / 2) - m_rectAdornerBtns.Right, 0);
					}

					m_strokeControl.Arrange(m_rectAdornerBtns);
				}

				if (m_rectAdornerBtns.Bottom > rect.Bottom)
				{
					m_rectAdornerBtns.Offset(0, rect.Bottom - m_rectAdornerBtns.Bottom);

                    // never push toolbar icons over top of drag handle
                    if (m_rectAdornerBtns.Top < m_rectDragHandle.Bottom)
                    {
                        m_rectAdornerBtns.Offset(0, m_rectDragHandle.Bottom - m_rectAdornerBtns.Top);
                    }

					m_strokeControl.Arrange(m_rectAdornerBtns);
				}
			}

			return finalSize;
		}

		protected override IEnumerator LogicalChildren
		{
			get
			{
				ArrayList list = new ArrayList();

				//add the adorner object as the logical child to permit routed events
				list.Add(m_strokeControl);

                if (m_dragControl != null)
                {
                    //add the drag control object as the logical child to permit routed events
                    list.Add(m_dragControl);
                }

				list.Add(m_contextMenuControl);

				return list.GetEnumerator();
			}
		}

		/// <summary>
		/// Child index 0 is the stroke toolbar, 1 the drag control, anything else the context menu.
		/// When the drag control was not created, index 1 is the context menu and the count is 2.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			if (index == 0)
				return m_strokeControl;
            else if (index == 1 && m_dragControl != null)
                return m_dragControl;
            return m_contextMenuControl;
		}

		protected override int VisualChildrenCount
		{
			get { return (m_dragControl != null) ? 3 : 2; }
		}

		internal void StrokeControl_ButtonClicked(object sender, StrokeControlButtonClickedEventArgs e)
        {
            switch (e.ButtonType)
            {
				case StrokeControlButtonType.InsertText:
					OnInsertStrokesAsText(InsertAsTextOptionType.Button);
                    break;

                case StrokeControlButtonType.Delete:
					OnDeleteStrokes();
					break;

                case StrokeControlButtonType.Cut:
                    OnCutStrokes();
                    break;

                case StrokeControlButtonType.ContextMenu:
					m_contextMenuControl.Button_Click(null, null);
					break;

				case StrokeControlButtonType.MarqueeSelect:
					BeginMarqueeSelect();
					break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Begin text recognition on the group of strokes
        /// </summary>
        public void OnInsertStrokesAsText(InsertAsTextOptionType optionType)
        {
			ClickedButtonType = StrokeControlButtonType.InsertText;
			StartRecognition(optionType);

            if (IntPtr.Size < 8)
            {
                new Event(UTEnum.Events.CONVERT_ANNOTATION_TO_TEXT, UTEnum.Methods.M_YOUTUBE)
                    .push(UTEnum.Params.INPUT_MODE, GetContactMode())
                    .push(UTEnum.Params.ANNOTATION_SELECT_COUNT, GetNumberOfAnnotationsSelected().ToString())
                    .log();
            }
        }

		private void AddPointerDownListener()
		{
			if (_touchMonitor != null)
			{
				_touchMonitor.AddPointerDownListener(AnyWindowTouchedDelegate);
			}
		}

		private void RemovePointerDownListener()
		{
			if (_touchMonitor != null)
			{
				_touchMonitor.RemovePointerdownListener(AnyWindowTouchedDelegate);
			}
		}

		private void AnyWindowTouchedDelegate(int boardId, int pointerID, IntPtr focusWindow, Point point, ToolbarWindowInfo tbInfo)
		{
			InjectRecognizedTextOnGlobalMouseDown(point, false);
		}

		/// <summary>
		/// The started flag is static, so only one recognition runs at a time across all adorners.
		/// A second request while one is running is ignored.
		/// </summary>
		private void StartRecognition(InsertAsTextOptionType optionType)
		{
			if (!textRecognitionStarted)
			{
				textRecognitionStarted = true;

				if (textRecognitionController == null)
				{
					textRecognitionController = new TextRecognitionController(m_toolChanger);
				}

				textRecognitionController.RecognitionCompleted += textRecognitionController_RecognitionCompleted;
				textRecognitionController.TextRecognitionBubbleShown += textRecognitionController_TextRecognitionBubbleShown;

				//create a list of strokes in order of drawing
				List<InkBase> lstStrokes = new List<InkBase>();
				// Groups are ordered by LastUpdatedTime so the recognizer gets strokes in drawing
				// order; strokes within a group keep their stored order.
				foreach (Group group in Groups.OrderBy(x => x.LastUpdatedTime))
					lstStrokes.AddRange(group.Strokes);

				Point popupPosition = new Point(0, 0);
				if (optionType == InsertAsTextOptionType.Button)
				{
					//determine the bounding rect for the group of strokes
					Rect rcAdorner = GetAdornerBounds();
					Point ptBottomLeft = new Point(rcAdorner.Left + m_strokeControl.Width / 2, rcAdorner.Bottom);

					//get the bottom left coordinates of the bounding rectangle
					popupPosition = PointToScreen(ptBottomLeft);
				}
				else if (optionType == InsertAsTextOptionType.ContextMenu)
				{
					popupPosition = m_contextMenuControl.GetInsertAsTextMenuItemClickPosition();
				}
				//if the error message box can't be shown don't bother starting the text recognition
				if ((popupPosition.X == 0) && (popupPosition.Y == 0))
				{
					textRecognitionStarted = false;
					textRecognitionController.RecognitionCompleted -= textRecognitionController_RecognitionCompleted;
					textRecognitionController.TextRecognitionBubbleShown -= textRecognitionController_TextRecognitionBubbleShown;
					return;
				}

				// The area the recognition toolbar may use is the ink layer's screen origin plus
				// the visible parent size worked out in ArrangeOverride, scaled by the display DPI.
				Rect rcAllowedToolbarArea = (AdornedElement != null) ? new Rect(AdornedElement.PointToScreen(new Point(0, 0)), new Size(m_rectParent.Width * _displayDPI, m_rectParent.Height * _displayDPI)) : new Rect(0, 0, 0, 0);
				textRecognitionController.StartTextRecognition(lstStrokes, popupPosition, rcAllowedToolbarArea);

				AddPointerDownListener();
			}
		}

		/// <summary>
		/// Stops text recognition if it was started and no recognition animation is in progress.
		/// </summary>
		public void StopRecognition()
		{
			// Stopping is skipped while a recognition animation is running, so in that case the
			// pointer-down listener stays registered.
			if (textRecognitionStarted && textRecognitionController != null && !TextRecognitionController.TextRecognitionAnimationInProgress)
			{
				textRecognitionController.StopTextRecognition(true);
				RemovePointerDownListener();
			}
		}

		public void InjectRecognizedTextOnGlobalMouseDown(Point point, bool bIsSMARTInkToolbarClick)
		{
			if (textRecognitionStarted && textRecognitionController != null)
			{
				bool bOnStrokeAdorner = false;
				// Screen points are first converted to adorner coordinates for the button hit
				// test. The context menu test takes the screen point directly.
				if (AdornerButtonsHitTest(PointFromScreen(point)) != StrokeControlButtonType.None)
					bOnStrokeAdorner = true;

				//do hit test of the touched point with the context menu
				if (!bOnStrokeAdorner && m_contextMenuControl.ContextMenuHitTest(point))
					bOnStrokeAdorner = true;

				textRecognitionController.InjectRecognizedTextOnGlobalMouseDown(point, bIsSMARTInkToolbarClick, bOnStrokeAdorner);
				RemovePointerDownListener();
			}
		}

		public void textRecognitionController_RecognitionCompleted(object sender, RecognitionCompletedEventArgs e)
		{
            if (textRecognitionController != null)
            {
                // Handlers are detached on completion so a later StartRecognition can attach them
                // again without receiving duplicate callbacks.
                textRecognitionController.RecognitionCompleted -= textRecognitionController_RecognitionCompleted;
                textRecognitionController.TextRecognitionBubbleShown -= textRecognitionController_TextRecognitionBubbleShown;
            }

			// A missing setting, or any non-zero int, deletes the strokes after a conversion that
			// was not cancelled. A zero int keeps them, and a value that is not an int also keeps
			// them.
			object registryValue = DraveZo.Settings.GetSettingValue(null, "DeleteAfterConvertToText", null);
			if (!e.WasCancelled)
			{
				//if delete after inserting text is enabled, delete the strokes
				//DeleteAfterConvertToText - value 0 = retain strokes after insert as text; other values = delete strokes after insert as text
				if (registryValue == null || (registryValue is int && (int)registryValue != 0))
				{
					((InkLayer)AdornedElement).RemoveStrokeAdornerAndItsStrokes(this);
				}
			}
			textRecognitionStarted = false;

			((InkLayer)AdornedElement).ClearMonitorWindowList();
			RemovePointerDownListener();
        }

		/// <summary>
		/// Text recognition bubble was shown; notifies the ink layer.
		/// </summary>
		public void textRecognitionController_TextRecognitionBubbleShown(object Sender, EventArgs e)
		{
			((InkLayer)AdornedElement).TextRecognitionIsDone();
		}

		public void GlobalMouseDown(Point pt, bool bIsActualMouseClick, bool bIsSMARTInkToolbarClick = false)
		{
			if (bIsActualMouseClick)
			{
				// Take care of text recognition task if started
				InjectRecognizedTextOnGlobalMouseDown(pt, bIsSMARTInkToolbarClick);
			}

			m_contextMenuControl.GlobalMouseDown(pt);
		}

        public void OnDeleteStrokes()
        {
			ClickedButtonType = StrokeControlButtonType.Delete;
			((InkLayer)AdornedElement).RemoveStrokeAdornerAndItsStrokes(this);
			//stop the text recognition
			StopRecognition();

            if (IntPtr.Size < 8)
            {
                new Event(UTEnum.Events.DELETE_ANNOTATIONS, UTEnum.Methods.M_YOUTUBE)
                    .push(UTEnum.Params.INPUT_MODE, GetContactMode())
                    .push(UTEnum.Params.ANNOTATION_SELECT_COUNT, GetNumberOfAnnotationsSelected().ToString())
                    .log();
            }
        }

        public bool OnCopyStrokes()
        {
			bool copied = false;
			ClickedButtonType = StrokeControlButtonType.ContextMenu;

			StrokeCollection strokes = new StrokeCollection();
			using (MemoryStream ms = new MemoryStream())
			{
				foreach (Group group in Groups)
				{
					foreach (InkBase inkStroke in group.Strokes)
					{
						// Stamps are left out of the copy; only strokes that convert to ink Stroke
						// objects are saved in ink serialized format.
						if (!(inkStroke is Stamp))
						{
							strokes.Add(inkStroke.ToStroke());
						}
					}
				}

				strokes.Save(ms);
				DataObject clipboardData = new DataObject(StrokeCollection.InkSerializedFormat, ms);
				try
				{
					// Clipboard failures are swallowed, so copying then does nothing, and Cut
					// then keeps the strokes.
					Clipboard.SetDataObject(clipboardData, true);
					copied = true;
				}
				catch (Exception)
				{
				}
			}

            if (IntPtr.Size < 8)
            {
                new Event(UTEnum.Events.COPY_ANNOTATIONS, UTEnum.Methods.M_YOUTUBE)
                    .push(UTEnum.Params.INPUT_MODE, GetContactMode())
                    .push(UTEnum.Params.ANNOTATION_SELECT_COUNT, GetNumberOfAnnotationsSelected().ToString())
                    .log();
            }
            return copied;
        }

        /// <summary>
        /// Copy runs before delete, because delete removes the strokes from the layer. Both steps
        /// overwrite ClickedButtonType, so it is set last to report ContextMenu.
        /// </summary>
        public void OnCutStrokes()
        {
            if (OnCopyStrokes())
                OnDeleteStrokes();
			ClickedButtonType = StrokeControlButtonType.ContextMenu;
		}

        public void OnSelectAll()
        {
			InkLayer inkLayer = (InkLayer)AdornedElement;
			inkLayer.SelectAllStrokes();
        }

        public void OnDeselectAll()
        {
			InkLayer inkLayer = (InkLayer)AdornedElement;
            inkLayer.ClearSelection();
        }

		public void BeginMarqueeSelect()
		{
			InkLayer inkLayer = (InkLayer)AdornedElement;
			inkLayer.BeginMarqueeSelect();
		}

        public string GetContactMode()
        {
            int id = 0;
            InputType type = SBSDKContactTypeHelper.GetInstance(null).GetLastContactType(out id);

            string contactName = "Undefined";
            if (type == InputType.Mouse)
            {
                contactName = "Mouse";
            }
            else if (type == InputType.Finger)
            {
                contactName = "Finger";
            }
            else if (type == InputType.Pen)
            {
                contactName = "Pen";
            }

            return contactName;
        }

        public int GetNumberOfAnnotationsSelected()
        {
            int count = 0;
            if (Groups.Count > 0)
            {
                foreach (Group group in Groups)
                {
                    // Counts strokes across all groups, so stamps are included even though copying
                    // leaves them out.
                    count += group.Strokes.Count;
                }
            }

            return count;
        }

        #region IContextMenuHandlerSource interface and implementation

        public void ClickContextMenuHandle()
		{
			m_contextMenuControl.Button_Click(null, null);
		}

        public bool CanExecuteCommand(string commandId)
		{
			return true;
		}

        public bool IsCommandVisible(string commandId)
		{
			bool ret = true;

			// The convert-to-text command and its separator are hidden whenever any selected group
			// contains a stamp.
			if (commandId == "separatorDeleteConvert" ||
				commandId == "commandConvertToText")
			{
				ret = !_groupIncludesStamp;
			}

			return ret;
		}

		public void ExecuteCommand(string commandId)
		{
			switch (commandId)
			{
				case "commandCopy":
					OnCopyStrokes();
					break;

				case "commandCut":
					OnCutStrokes();
					break;

				case "commandDelete":
					OnDeleteStrokes();
					break;

				case "commandConvertToText":
					OnInsertStrokesAsText(InsertAsTextOptionType.ContextMenu);
					break;

				case "commandSelectAll":
					OnSelectAll();
					break;

				case "commandDeselectAll":
					OnDeselectAll();
					break;

				case "commandMarqueeSelect":
					BeginMarqueeSelect();
					break;
			}
		}

		public Point GetTopLeftPosition(Rect btnPosition, Size contextMenuSize, out bool bIsParentTopmost)
		{
			bIsParentTopmost = false;

			if (AdornedElement != null)
			{
				Window parentWindow = XAMLHelpers.FindParent<Window>(AdornedElement);
				if (parentWindow != null)
				{
					bIsParentTopmost = parentWindow.Topmost;
				}

				// The visible parent rect is in layout units and is scaled by the display DPI to
				// match screen pixels from PointToScreen.
				Rect rectParentScreen = new Rect(AdornedElement.PointToScreen(new Point(0.0, 0.0)), new Size(m_rectParent.Width * _displayDPI, m_rectParent.Height * _displayDPI));
				return GetTopLeftPosition(btnPosition, contextMenuSize, rectParentScreen);
			}

			return btnPosition.BottomLeft;
		}

		Point GetTopLeftPosition(Rect btnPosition, Size contextMenuSize, Rect rectParentScreen)
		{
			// Menu placement prefers the spot below the button. It is shifted left to fit, flipped
			// above the button if it runs off the bottom, and finally clamped to the top and left
			// edges.
			Rect rectMenu = new Rect(btnPosition.BottomLeft, contextMenuSize);

			// if the menu won't fit, try other spots
			if (!rectParentScreen.Contains(rectMenu))
			{
				// if it runs off the right, push it left as needed
				if (rectMenu.Right > rectParentScreen.Right)
				{
					rectMenu.Offset(rectParentScreen.Right - rectMenu.Right, 0);
				}

				// if it extends off the left, put at the left edge
				if (rectMenu.Left < rectParentScreen.Left)
				{
					rectMenu = new Rect(new Point(rectParentScreen.Left, rectMenu.Top), contextMenuSize);
				}

				// if it runs off the bottom, show above the button instead
				if (rectMenu.Bottom > rectParentScreen.Bottom)
				{
					rectMenu = new Rect(new Point(rectMenu.Left, btnPosition.Top - contextMenuSize.Height), contextMenuSize);
				}

				// if it extends off the top, put at the top edge
				if (rectMenu.Top < rectParentScreen.Top)
				{
					rectMenu = new Rect(new Point(rectMenu.Left, rectParentScreen.Top), contextMenuSize);
				}
			}

			// The result is divided by the system DPI factors to turn screen pixels back into
			// device-independent units.
			return new Point(rectMenu.Left / DPIUtils.DPIX, rectMenu.Top / DPIUtils.DPIY);
		}

		#endregion
	}
}
