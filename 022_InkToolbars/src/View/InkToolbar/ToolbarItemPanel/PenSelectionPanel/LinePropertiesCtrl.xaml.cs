/*
 * Builds and sizes a pop-out panel of ink line properties: five line-style buttons, five
 * start-marker buttons, five end-marker buttons, a thickness slider and an opacity slider. The
 * constructor creates the buttons once. UpdateComponentSize runs when the tool changes while
 * loaded, or from Showing. It computes row heights from display resources, collapses rows the tool
 * does not support to zero height, and re-syncs buttons and sliders from the tool. User clicks and
 * slider moves raise propertyChanged, carrying the new value and the pointer id recorded most
 * recently. _lastSetThickness and _lastSetTransparency stop tool-driven slider updates from coming
 * back as events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using static VellaNia.Ink;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
   /// <summary>
   /// Interaction logic for LinePropertiesCtrl.xaml
   /// </summary>
   public partial class LinePropertiesCtrl : UserControl, ISizingComponent, IPopoutPanel
   {
#region Event
      /// <summary>
      /// Raised with a null sender when the user picks a line style, a start or end marker, a width
      /// or an opacity; subscribers tell them apart by the args' property type.
      /// </summary>
      public event PenPropertySelectedHandler propertyChanged;
#endregion // Event
      #region Members
      /// <summary>
      /// Tool whose properties the panel reflects. When it is null, every row is shown and defaults
      /// are used: width 1 (slider index 0) and transparency 0.
      /// </summary>
      DraveZo.InkTool _inkTool = null;
      /// <summary>
      /// Display helper and size last passed to UpdateComponentSize; the Update*Grid helpers and
      /// Showing reuse them. Showing skips resizing while the helper is still null.
      /// </summary>
      DisplayUtils _dispUtils = null;
      ToolbarSize _size = ToolbarSize.Normal;
      /// <summary>
      /// Currently checked button in each group. A field is set only by a click or by a grid update
      /// that finds a checked button; while it is null the getters at the end return null or
      /// MarkerStyle.None.
      /// </summary>
      LineEndingButton _lineStartBtn = null;
      LineEndingButton _lineEndBtn = null;
      LineStyleButton _lineStyleBtn = null;
      /// <summary>
      /// Pointer id of the latest input, taken from a button's PointerIDReceived, the thickness
      /// slider's PointerId or click-area event args, and copied into every raised event.
      /// </summary>
      private int _currentPointerId;

      /// <summary>
      /// True only while SetCurrentTool runs. The two slider handlers check it so tool-driven value
      /// changes raise no event; the button click handlers do not check it.
      /// </summary>
      private bool _suppressToolChange = false;
#endregion // Members

      #region Properties
      /// <summary>
      /// When loaded, setting a tool re-runs layout only if either side is null or MatchesExact
      /// reports a difference. When not loaded, the tool is only stored and takes effect on a later
      /// UpdateComponentSize.
      /// </summary>
      public DraveZo.InkTool CurrentTool
      {
         get
         {
            return _inkTool;
         }

         set
         {
            if (IsLoaded)
            {
               if ((_inkTool == null) || (value == null) || !value.MatchesExact(_inkTool))
               {
                  _inkTool = value;
                  UpdateComponentSize(_dispUtils, _size);
               }
            }

            _inkTool = value;
         }
      }

      /// <summary>
      /// Assigns the tool with slider events muted when suppressToolChange is true. The flag is
      /// reset to false right after, so it only covers the layout pass triggered by the setter.
      /// </summary>
      public void SetCurrentTool(InkTool tool, bool suppressToolChange)
      {
         _suppressToolChange = suppressToolChange;
         this.CurrentTool = tool;
         _suppressToolChange = false;
      }
      #endregion //Properties

      #region Constructor
      /// <summary>
      /// Slider positions in slider units, last written from the tool or accepted from the user.
      /// The ValueChanged handlers compare against them to tell syncs from user moves. Both start
      /// as NaN until the first grid update.
      /// </summary>
      double _lastSetTransparency = double.NaN;
      double _lastSetThickness = double.NaN;

      /// <summary>
      /// Maps thickness slider positions 0 to 7 to pen widths; FindPenWidthIndex does the reverse
      /// lookup. For example, position 3 sends width 6, and width 21 shows as position 6.
      /// </summary>
      static int[] _penWidthMap = { 1, 2, 3, 6, 10, 15, 21, 28 };
      #endregion // Constructor

      /// <summary>
      /// Buttons are created here, before any tool or display data exists; their sizes and checked
      /// state come later from UpdateComponentSize.
      /// </summary>
      public LinePropertiesCtrl()
      {
         InitializeComponent();

         GenerateUI();
      }

      #region ISizingComponent Members

      public AttachmentPointDirection AttachmentPointDirection
      {
         get { return AttachmentPointDirection.Right; }
      }

      /// <summary>
      /// Once loaded, returns the vertical centre of propertyGrid in this control's coordinates, so
      /// the attachment point follows the actual layout. For example, a grid 300 high whose top
      /// sits 20 below the control's top gives 170. Before load it returns a fixed 100. Setting has
      /// no effect.
      /// </summary>
      public double AttachmentPointOffset
      {
         get
         {
            if (IsLoaded)
            {
               Point propControlCnt = new Point(propertyGrid.ActualWidth / 2.0f, propertyGrid.ActualHeight / 2.0f);
               propControlCnt = propertyGrid.TranslatePoint(propControlCnt, this);

               return propControlCnt.Y;
            }

            return 100;
         }
         set
         {
            // no-op
         }
      }
#endregion

      /// <summary>
      /// Puts five buttons in row 0 of each grid, one per column. The Update*Grid methods later
      /// index ColumnDefinitions 0 to 4, so each grid needs at least five columns. Every button
      /// also reports its pointer id to button_ReceivePointID so the click handlers can pass it on.
      /// </summary>
      private void GenerateUI()
      {
         for (int k = 0; k < 5; ++k)
         {
            var lsb = new LineStyleButton(LineStyleButton.GetLineStyle(k));
            
            lsb.Click += lsb_Click;
            lsb.PointerIDReceived += new PointerIDEventHandler(button_ReceivePointID);
            LineStyleGrid.Children.Add(lsb);
            Grid.SetRow(lsb, 0);
            Grid.SetColumn(lsb, k);

            AutomationProperties.SetAutomationId(lsb, "INK_LINE_STYLE_" + k);
         }

         for (int k = 0; k < 5; ++k)
         {
            // The true flag marks a start-marker button. leb_Click and UpdateLineEndsGrid read it
            // back through IsStart to tell which group a button belongs to.
            var lbtn = new LineEndingButton(LineEndingButton.LineEndingMarkerList[k], true);

            lbtn.Click += leb_Click;
            lbtn.PointerIDReceived += new PointerIDEventHandler(button_ReceivePointID);

            LineStartGrid.Children.Add(lbtn);
            Grid.SetRow(lbtn, 0);
            Grid.SetColumn(lbtn, k);

            AutomationProperties.SetAutomationId(lbtn, "INK_LINE_START_" + LineEndingButton.LineEndingMarkerList[k]);
         }

         for (int k = 0; k < 5; ++k)
         {
            // False marks an end-marker button, which routes its clicks and checked state to
            // LineEndGrid and _lineEndBtn.
            var lbtn = new LineEndingButton(LineEndingButton.LineEndingMarkerList[k], false);

            lbtn.Click += leb_Click;
            lbtn.PointerIDReceived += new PointerIDEventHandler(button_ReceivePointID);
            LineEndGrid.Children.Add(lbtn);
            Grid.SetRow(lbtn, 0);
            Grid.SetColumn(lbtn, k);

            AutomationProperties.SetAutomationId(lbtn, "INK_LINE_END_" + LineEndingButton.LineEndingMarkerList[k]);
         }
      }

      public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
      {
         // Null, Custom and Highlighter tools show every row without asking SupportsProperty; any
         // other tool shows only the rows it reports support for.
         bool showEverything = (_inkTool == null) || (_inkTool.ToolType == ToolType.Custom) || (_inkTool.ToolType == ToolType.Highlighter);

         _dispUtils = dispUtils;
         _size = size;
         double sizeFactor = dispUtils.GetSizeFactor(size);

         double wideMargin = (double)dispUtils.GetResource(size, "doubleLinePropsMargin");
         // The side margin is floored to whole pixels; for example, a margin of 12 at factor 1.3
         // gives 15.6, floored to 15.
         double sideMargin =  Math.Floor(wideMargin * sizeFactor);

         double linePropsRowHeight = (double)dispUtils.GetResource(size, "doubleLinePropsContentRowHeight");

         double separatorHeight = (double)dispUtils.GetResource(size, "doubleSeparatorHeight");
         // Adding 0.1 before flooring keeps products that land just under a whole number from
         // losing a pixel; for example, 1.95 becomes 2 rather than 1.
         separatorHeight = Math.Floor(separatorHeight * sizeFactor + 0.1);

         if (size == ToolbarSize.Large)
         {
            separatorHeight += 1;
         }

         double middleSeparatorMargin = (double)dispUtils.GetResource(size, "doubleSeparatorMargin");
         middleSeparatorMargin *= sizeFactor;

         LineStyleSeparator.Margin = new Thickness(middleSeparatorMargin, 0, middleSeparatorMargin, 0);
         LineStartSeparator.Margin = new Thickness(middleSeparatorMargin, 0, middleSeparatorMargin, 0);
         LineEndSeparator.Margin = new Thickness(middleSeparatorMargin, 0, middleSeparatorMargin, 0);
         LineThicknessSeparator.Margin = new Thickness(middleSeparatorMargin, 0, middleSeparatorMargin, 0);

         // Set margin colum and row sizes:
         TopMarginRow.Height = new GridLength( (wideMargin + 10.0f)*sizeFactor );           

         if (showEverything || _inkTool.SupportsProperty(InkTool.Property.PropLineStyle))
         {
            LineStyleRow.Height = new GridLength(linePropsRowHeight * sizeFactor);
            LineStyleSeparatorRow.Height = new GridLength(separatorHeight);

            UpdateLineStyleGrid();
         }
         else
         {
            LineStyleRow.Height = new GridLength(0);
            LineStyleSeparatorRow.Height = new GridLength(0);
         }

         // Start and end markers share one property, so both rows and both separators are shown or
         // hidden together, and each grid is refreshed on its own.
         if (showEverything || _inkTool.SupportsProperty(InkTool.Property.PropLineEnds))
         {
            LineStartRow.Height = new GridLength(linePropsRowHeight * sizeFactor);
            LineEndRow.Height = new GridLength(linePropsRowHeight * sizeFactor);
            LineStartSeparatorRow.Height = new GridLength(separatorHeight);
            LineEndSeparatorRow.Height = new GridLength(separatorHeight);
            UpdateLineEndsGrid(LineStartGrid);
            UpdateLineEndsGrid(LineEndGrid);
         }
         else
         {
            LineStartRow.Height = new GridLength(0);
            LineEndRow.Height = new GridLength(0);
            LineStartSeparatorRow.Height = new GridLength(0);
            LineEndSeparatorRow.Height = new GridLength(0);
         }

         if (showEverything || _inkTool.SupportsProperty(InkTool.Property.PropLineWidth))
         {
            // The thickness and opacity rows are 15 units taller than the button rows before
            // scaling; for example, a base of 40 at factor 1.5 gives (40 + 15) × 1.5 = 82.5.
            LineThicknessRow.Height = new GridLength((linePropsRowHeight + 15) * sizeFactor);
            UpdateLineThicknessGrid();
         }
         else
         {
            LineThicknessRow.Height = new GridLength(0);
         }

         // LineThicknessSeparatorRow is shown and hidden together with the opacity row, not with
         // the thickness row.
         if (showEverything || _inkTool.SupportsProperty(InkTool.Property.PropOpacity))
         {
            LineThicknessSeparatorRow.Height = new GridLength(separatorHeight);
            OpacityRow.Height = new GridLength((linePropsRowHeight + 15) * sizeFactor);
            UpdateLineOpacityGrid();
         }
         else
         {
            LineThicknessSeparatorRow.Height = new GridLength(0);
            OpacityRow.Height = new GridLength(0);
         }

         BottomMarginRow.Height = new GridLength(sideMargin);

         LeftMarginCol.Width = new GridLength(sideMargin);
         RightMarginCol.Width = new GridLength(sideMargin);
      }

      /// <summary>
      /// Sets the five column widths from the button-width resource. The width is floored, and
      /// reduced by 3 when scaled up: 40 at factor 1.5 gives 60, then 57. Each button then resizes
      /// and checks itself against the tool, and the checked one is remembered. If none matches,
      /// _lineStyleBtn keeps its previous value.
      /// </summary>
      private void UpdateLineStyleGrid()
      {
         double sizeFactor = _dispUtils.GetSizeFactor(_size);

         double lineStyleBtnWidth = (double)_dispUtils.GetResource(_size, "doubleLinePropsBtnWidth");
         lineStyleBtnWidth = Math.Floor(lineStyleBtnWidth * sizeFactor);

         if (sizeFactor > 1.0f)
         {
            lineStyleBtnWidth -= 3;
         }

         for (int k = 0; k < 5; ++k)
         {
            LineStyleGrid.ColumnDefinitions[k].Width = new GridLength(lineStyleBtnWidth);
         }


         foreach (UIElement element in LineStyleGrid.Children)
         {
            var lsb = element as LineStyleButton;
            if (lsb != null)
            {
               lsb.UpdateComponentSize(_dispUtils, _size);
               lsb.CheckOnMatch(_inkTool);

               if (lsb.IsChecked.HasValue && lsb.IsChecked.Value)
               {
                  _lineStyleBtn = lsb;
               }
            }
         }
      }

      /// <summary>
      /// Same column sizing as the line-style grid, for whichever marker grid is passed. A checked
      /// button is stored as the start or end button according to its IsStart, so either grid can
      /// be passed.
      /// </summary>
      private void UpdateLineEndsGrid(Grid endsGrid)
      {
         double sizeFactor = _dispUtils.GetSizeFactor(_size);

         double lineStyleBtnWidth = (double)_dispUtils.GetResource(_size, "doubleLinePropsBtnWidth");
         lineStyleBtnWidth = Math.Floor(lineStyleBtnWidth * sizeFactor);

         if (sizeFactor > 1.0f)
         {
            lineStyleBtnWidth -= 3;
         }

         for (int k = 0; k < 5; ++k)
         {
            endsGrid.ColumnDefinitions[k].Width = new GridLength(lineStyleBtnWidth);
         }

         foreach (UIElement element in endsGrid.Children)
         {
            var leb = element as LineEndingButton;
            if (leb != null)
            {
               leb.UpdateComponentSize(_dispUtils, _size);
               leb.CheckOnMatch(_inkTool);

               if (leb.IsChecked.HasValue && leb.IsChecked.Value)
               {
                  if (leb.IsStart)
                  {
                     _lineStartBtn = leb;
                  }
                  else
                  {
                     _lineEndBtn = leb;
                  }
               }
            }
         }
      }

      private void UpdateLineThicknessGrid()
      {
         double sizeFactor = _dispUtils.GetSizeFactor(_size);

         // Our target is to fit 8 thickness options in a space, that normally could fit 5 line styles.
         // so take the width of a normal property button, and multiply it by 5 for each thickness option "button":
         double lineStyleBtnWidth = (double)_dispUtils.GetResource(_size, "doubleLinePropsBtnWidth");
         lineStyleBtnWidth = Math.Floor(lineStyleBtnWidth * sizeFactor);
         LineThicknessGrid.Width = 5.0 * lineStyleBtnWidth;

         double indicatorContainerWidth = (double)_dispUtils.GetResource(_size, "doubleThicknessIndicatorContainerWidth");
         double indicatorContainerHeight = (double)_dispUtils.GetResource(_size, "doubleThicknessIndicatorContainerHeight");
         indicatorContainerWidth = Math.Floor(indicatorContainerWidth * sizeFactor);
         indicatorContainerHeight = Math.Floor(indicatorContainerHeight * sizeFactor);

         ThicknessIndicatorContainer.Width = indicatorContainerWidth;
         ThicknessIndicatorContainer.Height = indicatorContainerHeight;
         // The indicator, less and more shapes all draw the same S-curve from CreateBezierSegment,
         // scaled to their own container.
         ThicknessIndicatorContainer.Data = CreateBezierSegment(indicatorContainerWidth, indicatorContainerHeight);
         ThicknessIndicatorBorder.Style = _dispUtils.GetResource(_size, "IndicatorBorderStyle") as Style;

         ThicknessSlider.Margin = (Thickness)_dispUtils.GetResource(_size, "sliderMargin");
         ThicknessSlider.Style = (Style)_dispUtils.GetResource(_size, "PropertySliderStyle");

         double lessMoreContainerWidth = (double)_dispUtils.GetResource(_size, "doubleThicknessMoreLessContainerWidth");
         double lessMoreContainerHeight = (double)_dispUtils.GetResource(_size, "doubleThicknessMoreLessContainerHeight");
         lessMoreContainerWidth = Math.Floor(lessMoreContainerWidth * sizeFactor);
         lessMoreContainerHeight = Math.Floor(lessMoreContainerHeight * sizeFactor);

         ThicknessLessContainer.Width = lessMoreContainerWidth;
         ThicknessLessContainer.Height = lessMoreContainerHeight;
         ThicknessLessIndicator.Data = CreateBezierSegment(lessMoreContainerWidth, lessMoreContainerHeight);

         ThicknessMoreContainer.Width = lessMoreContainerWidth;
         ThicknessMoreContainer.Height = lessMoreContainerHeight;
         ThicknessMoreIndicator.Data = CreateBezierSegment(lessMoreContainerWidth, lessMoreContainerHeight);

         double lessMoreContainerMargin = (double)_dispUtils.GetResource(_size, "doubleMoreLessContainerMargin");
         double lessMoreTopMargin = (double)_dispUtils.GetResource(_size, "doubleThicknessMoreLessContainerTopMargin");
         ThicknessLessContainer.Margin = new Thickness(2.0 * lessMoreContainerMargin * sizeFactor, lessMoreTopMargin * sizeFactor, 0, 0);
         ThicknessMoreContainer.Margin = new Thickness(0, lessMoreTopMargin * sizeFactor, lessMoreContainerMargin * sizeFactor, 0);

         if (sizeFactor >= 1.0f)
         {
            ThicknessMoreIndicator.StrokeThickness = 4;
         }
         else
         {
            ThicknessMoreIndicator.StrokeThickness = 3;
         }

         // Update the slider value:

         double penWidth = GetPenWidth();
         // The slider works in table indices, not widths. A pen width of 10 gives index 4. A width
         // missing from the table, such as 7, gives 0, and fractional widths are truncated first
         // (6.9 becomes 6, index 3). _lastSetThickness is recorded before the slider is set, so
         // the resulting ValueChanged matches it and raises no width event.
         _lastSetThickness = FindPenWidthIndex((int)penWidth);
         ThicknessSlider.Value = FindPenWidthIndex((int)penWidth);
      }

      /// <summary>
      /// Sizes the opacity indicator ellipses, the less and more icons and the slider, then syncs
      /// the slider and the foreground ellipse with the tool.
      /// </summary>
      private void UpdateLineOpacityGrid()
      {
         double sizeFactor = _dispUtils.GetSizeFactor(_size);

         // ========================= Indicator:

         double indicatorContainerSize = (double)_dispUtils.GetResource(_size, "doubleOpacityIndicatorContainerSize");
         double indicatorEllipseSize = (double)_dispUtils.GetResource(_size, "doubleOpacityEllipseSize");
         double indicatorIconEllipseSize = (double)_dispUtils.GetResource(_size, "doubleIconEllipseSize");
         double opacityLessMoreContainerSize = (double)_dispUtils.GetResource(_size, "doubleMoreLessContainserSize");
         double opacityEllipseStrokeThickness = (double)_dispUtils.GetResource(_size, "doubleEllipseStrokeThickness");
         double moreLessMargin = (double)_dispUtils.GetResource(_size, "doubleMoreLessContainerMargin");

         OpacityIndicatorContainer.Width = indicatorContainerSize * sizeFactor;
         OpacityIndicatorContainer.Height = indicatorContainerSize * sizeFactor;
         ellipseBgrIndicator.Width = indicatorEllipseSize * sizeFactor;
         ellipseBgrIndicator.Height = indicatorEllipseSize * sizeFactor;
         ellipseBgrIndicator.StrokeThickness = opacityEllipseStrokeThickness;
         ellipseForeIndicator.Width = indicatorEllipseSize * sizeFactor;
         ellipseForeIndicator.Height = indicatorEllipseSize * sizeFactor;
         ellipseForeIndicator.StrokeThickness = opacityEllipseStrokeThickness;

         opacityLessContainer.Width = opacityLessMoreContainerSize;
         opacityLessContainer.Height = opacityLessMoreContainerSize;
         opacityLessBgrIndicator.Width = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityLessBgrIndicator.Height =  Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityLessBgrIndicator.StrokeThickness = opacityEllipseStrokeThickness;
         opacityLessForeIndicator.Width = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityLessForeIndicator.Height = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityLessForeIndicator.StrokeThickness = opacityEllipseStrokeThickness;

         opacityMoreContainer.Width = opacityLessMoreContainerSize;
         opacityMoreContainer.Height = opacityLessMoreContainerSize;
         opacityMoreBgrIndicator.Width = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityMoreBgrIndicator.Height = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityMoreBgrIndicator.StrokeThickness = opacityEllipseStrokeThickness;
         opacityMoreForeIndicator.Width = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityMoreForeIndicator.Height = Math.Floor(indicatorIconEllipseSize * sizeFactor);
         opacityMoreForeIndicator.StrokeThickness = opacityEllipseStrokeThickness;

         OpacityIndicatorBorder.Style = _dispUtils.GetResource(_size, "IndicatorBorderStyle") as Style;

         // ========================= Slider:

         OpacitySlider.Margin = (Thickness)_dispUtils.GetResource(_size, "sliderMargin");
         OpacitySlider.Style = (Style)_dispUtils.GetResource(_size, "PropertySliderStyle");

         opacityLessContainer.Margin = new Thickness(2.0f * moreLessMargin * sizeFactor, moreLessMargin * sizeFactor, 0, 0);
         opacityMoreContainer.Margin = new Thickness(0, moreLessMargin * sizeFactor, moreLessMargin * sizeFactor, 0);

         // Custom or Highlighter tools can reach this method through showEverything without
         // supporting opacity; for them the grid is disabled and the slider set to 0. A supporting
         // tool that is not a PolylineInkTool shows zero transparency.
         if (_inkTool == null || _inkTool.SupportsProperty(InkTool.Property.PropOpacity))
         {
            // Update transparency slider state
            LineOpacityGrid.IsEnabled = true;

            double transparency = 0.0;
            var polylineTool = _inkTool as PolylineInkTool;
            if (polylineTool != null)
            {
               transparency = (1.0 - polylineTool.Opacity);
            }

            // Slider units are tenths of transparency: opacity 0.7 gives transparency 0.3 and
            // slider value 3. Recording the value first keeps the resulting ValueChanged from
            // raising an event.
            _lastSetTransparency = transparency * 10;

            OpacitySlider.Value = transparency * 10.0f;   // convert to 0-to-10 range.
            ellipseForeIndicator.Opacity = 1.0 - transparency;
         }
         else
         {
            LineOpacityGrid.IsEnabled = false;
            OpacitySlider.Value = 0.0f;
         }
      }

      /// <summary>
      /// Makes the clicked marker button the only checked one in its own grid, remembers it, and
      /// raises PropLineStart or PropLineEnd with its marker type. The foreach casts every child to
      /// LineEndingButton, so these grids must hold nothing else.
      /// </summary>
      void leb_Click(object sender, RoutedEventArgs e)
      {
         var but = sender as LineEndingButton;

         if (but != null)
         {
            if (but.IsStart)
            {
               foreach (LineEndingButton leb in LineStartGrid.Children)
               {
                  leb.IsChecked = (but == leb);
               }

               _lineStartBtn = but;
            }
            else
            {
               foreach (LineEndingButton leb in LineEndGrid.Children)
               {
                  leb.IsChecked = (but == leb);
               }

               _lineEndBtn = but;
            }

            if (propertyChanged != null)
            {
               PenPropertySelectedEventArgs args = new PenPropertySelectedEventArgs(but.IsStart ? PropertyType.PropLineStart : PropertyType.PropLineEnd);
               args.LineStartEndStyle = but.MarkerType;
               args.PointerId = _currentPointerId; 

               propertyChanged(null, args);
            }
         }
      }

      /// <summary>
      /// Checks only the clicked style button, remembers it, and raises PropLineStyle with its dash
      /// array. Every child of LineStyleGrid must be a LineStyleButton because of the foreach cast.
      /// </summary>
      void lsb_Click(object sender, RoutedEventArgs e)
      {
         var but = sender as LineStyleButton;

         if (but != null)
         {
            foreach (LineStyleButton lsb in LineStyleGrid.Children)
            {
               lsb.IsChecked = (lsb == but);
            }

            _lineStyleBtn = but;

            if (propertyChanged != null)
            {
               PenPropertySelectedEventArgs args = new PenPropertySelectedEventArgs(PropertyType.PropLineStyle);
               args.LineStyle = but.DashArray;
               args.PointerId = _currentPointerId;

               propertyChanged(null, args);
            }
         }
      }

      /// <summary>
      /// Values within 0.01 of the last recorded position are treated as syncs and ignored.
      /// Otherwise the value is recorded, rounded to a whole step and turned into opacity: 2.96
      /// gives round(3.06) = 3, which is opacity 0.7. The value is recorded even while events are
      /// suppressed.
      /// </summary>
      private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
      {
         if (!DraveZo.DoubleExtensions.Near(_lastSetTransparency, e.NewValue, 0.01))
         {
            _lastSetTransparency = e.NewValue;
            double newNubmer = Math.Round(_lastSetTransparency + 0.1); // because of floating point errors...
            double newOpacity = (10.0f - newNubmer) / 10.0f;

            if (propertyChanged != null && !_suppressToolChange)
               {
               PenPropertySelectedEventArgs args = new PenPropertySelectedEventArgs(PropertyType.PropOpacity);
               args.PenOpacity = newOpacity;
               args.PointerId = _currentPointerId;

               propertyChanged(null, args);
            }
         }
      }

      /// <summary>
      /// Records the click's pointer id, then moves opacity one LargeChange; WPF keeps the value
      /// inside the slider's range. sliderOpacity_ValueChanged then raises the event.
      /// </summary>
      private void imgOpacityMore_Click(object sender, EventArgs e)
      {
         var clickArgs = e as BoardGridClickEventArgs;
         if (clickArgs != null) { _currentPointerId = clickArgs.PointerId; }
         OpacitySlider.Value += OpacitySlider.LargeChange;
      }

      private void imgOpacityLess_Click(object sender, EventArgs e)
      {
         var clickArgs = e as BoardGridClickEventArgs;
         if (clickArgs != null) { _currentPointerId = clickArgs.PointerId; }
         OpacitySlider.Value -= OpacitySlider.LargeChange;
      }

      /// <summary>
      /// Updates the foreground ellipse's opacity from the new slider value, for example 4 gives
      /// 0.6; no event is raised here.
      /// </summary>
      private void sliderOpacity_CurrentValueChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         double newValue = ((10.0f - (double)e.NewValue) / 10.0f);
         ellipseForeIndicator.Opacity = newValue;
      }

      private void opacityContainer_IsTouchedChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      }

      /// <summary>
      /// Builds a single cubic Bézier from the left edge to the right edge at about mid-height. Its
      /// control points pull below and then above the centre, since y grows downward, giving an
      /// S-curve. For width 30 and height 20: start (0,9), controls (11,15) and (19,5), end
      /// (30,11).
      /// </summary>
      private PathGeometry CreateBezierSegment(double width, double height)
      {
         PathFigure pathFigure = new PathFigure();
         pathFigure.StartPoint = new System.Windows.Point(0, (height / 2.0 - 1.0));
         Point point2 = new Point((width / 3.0 + 1.0), (3.0 * (height / 4.0)));
         Point point3 = new Point((2.0 * (width / 3.0)) - 1.0, height / 4.0);
         Point point4 = new Point((width), (height / 2.0 + 1.0));

         BezierSegment bezierSegment = new BezierSegment();
         bezierSegment.Point1 = point2;
         bezierSegment.Point2 = point3;
         bezierSegment.Point3 = point4;

         PathSegmentCollection segments = new PathSegmentCollection();
         segments.Add(bezierSegment);
         pathFigure.Segments = segments;

         PathFigureCollection figures = new PathFigureCollection();
         figures.Add(pathFigure);

         return new PathGeometry { Figures = figures };
      }

      /// <summary>
      /// The pointer id is read from the slider first so the event carries the touch that moved it.
      /// Values within 0.01 of the last index are ignored. Otherwise the position is rounded to an
      /// index and mapped to a width: 4.95 gives round(5.05) = 5, which is width 15. The index goes
      /// straight into _penWidthMap, so the slider range must stay within 0 to 7.
      /// </summary>
      private void thicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
      {
         var slider = sender as BoardAwareSlider;
         if (slider != null) { _currentPointerId = slider.PointerId; }

         if (!_lastSetThickness.Near(e.NewValue, 0.01))
         {
            int newNubmer = (int)Math.Round((double)e.NewValue + 0.1); // because of floating point errors...
            _lastSetThickness = newNubmer; 

            if (propertyChanged != null && !_suppressToolChange)
               {
               PenPropertySelectedEventArgs args = new PenPropertySelectedEventArgs(PropertyType.PropWidth);
               args.PenWidth = _penWidthMap[newNubmer];
               args.PointerId = _currentPointerId;
               propertyChanged(null, args);
            }
         }
      }

      /// <summary>
      /// Records the click's pointer id, then moves the thickness slider by one SmallChange step
      /// read from OpacitySlider; thicknessSlider_ValueChanged raises the width event.
      /// </summary>
      private void imgThicknessMore_Click(object sender, EventArgs e)
      {
         var clickArgs = e as BoardGridClickEventArgs;
         if (clickArgs != null) { _currentPointerId = clickArgs.PointerId; }
         ThicknessSlider.Value += OpacitySlider.SmallChange;
      }

      private void imgThicknessLess_Click(object sender, EventArgs e)
      {
         var clickArgs = e as BoardGridClickEventArgs;
         if (clickArgs != null) { _currentPointerId = clickArgs.PointerId; }
         ThicknessSlider.Value -= OpacitySlider.SmallChange;

      }

      /// <summary>
      /// The indicator curve's stroke follows the slider index plus one, so index 3 draws a stroke
      /// 4 units thick.
      /// </summary>
      private void thicknessSlider_CurrentValueChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         double transparency = (double)e.NewValue;
         this.ThicknessIndicatorContainer.StrokeThickness = transparency + 1.0;
      }

      private void thicknessContainer_IsTouchedChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      }

      /// <summary>
      /// Uses the passed tool, or the current one when none is given. Only PolylineInkTool and
      /// CustomInkTool carry a width; anything else, including null, yields 1, which maps to slider
      /// index 0.
      /// </summary>
      private double GetPenWidth(InkTool newTool = null)
      {
         double penWidth = 1.0f;
         InkTool tool = newTool != null ? newTool : _inkTool;

         var polylineTool = tool as PolylineInkTool;
         if (polylineTool != null)
         {
            penWidth = polylineTool.PenWidth;
         }
         else
         {
            var customTool = tool as CustomInkTool;
            if (customTool != null)
            {
               penWidth = customTool.PenWidth;                     
            }
         }
         return penWidth;
      }

      /// <summary>
      /// Linear search for an exact match. Widths not in the table return 0, which is the same
      /// index as width 1.
      /// </summary>
      private int FindPenWidthIndex(int width)
      {
         int retVal = 0;
         for (retVal = 0; retVal < _penWidthMap.Length; ++retVal)
         {
            if (_penWidthMap[retVal] == width)
            {
               return retVal;
            }
         }
         return 0;
      }

      #region IPopoutPanel
      /// <summary>
      /// Re-syncs layout and values each time the panel is shown, but only after
      /// UpdateComponentSize has supplied a display helper.
      /// </summary>
      public void Showing()
      {
         if (_dispUtils != null)
         {
            UpdateComponentSize(_dispUtils, _size);
         }
      }

      public void PanelHiding()
      {
      }

      public void AddingAsChild(View.BoardAwareControls.ToolbarConsumer consumer)
      {
      }

      public void RemovingAsChild(View.BoardAwareControls.ToolbarConsumer consumer)
      {
      }
      #endregion

      /// <summary>
      /// Reads opacity straight from the slider without rounding, so 2.5 gives 0.75. The
      /// ValueChanged handler, by contrast, sends a rounded step.
      /// </summary>
      internal double GetCurrentOpacity()
      {
         return (10.0f - OpacitySlider.Value) / 10.0f;
      }

      /// <summary>
      /// Returns null until a style button has been clicked or found checked during a grid update.
      /// </summary>
      internal List<double> GetCurrentLineStyle()
      {
         if (_lineStyleBtn == null)
         {
            return null;
         }

         return _lineStyleBtn.DashArray;
      }

      /// <summary>
      /// Falls back to MarkerStyle.None until a start button has been clicked or found checked.
      /// </summary>
      internal VellaNia.Ink.MarkerStyle GetCurrentLineStartMarkerStyle()
      {
         if (_lineStartBtn == null)
         {
            return MarkerStyle.None;
         }

         return _lineStartBtn.MarkerType;
      }

      /// <summary>
      /// Falls back to MarkerStyle.None until an end button has been clicked or found checked.
      /// </summary>
      internal VellaNia.Ink.MarkerStyle GetCurrentLineEndMarkerStyle()
      {
         if (_lineEndBtn == null)
         {
            return MarkerStyle.None;
         }

         return _lineEndBtn.MarkerType;
      }

      /// <summary>
      /// Handles PointerIDReceived from every button so later click events carry the reporting
      /// pointer's id.
      /// </summary>
      private void button_ReceivePointID(int pointID)
      {
         _currentPointerId = pointID;
      }
   }
}
