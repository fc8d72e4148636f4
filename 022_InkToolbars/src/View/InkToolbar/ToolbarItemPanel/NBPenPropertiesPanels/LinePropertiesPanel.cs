/*
 * Builds and maintains a grid of line-property buttons for the current ink tool: a thickness row
 * always, plus a line-style row and line start/end marker rows when the tool supports those
 * properties. The tool is supplied through CurrentTool and the display settings through
 * UpdateComponentSize; rows are built only once both are set. GenerateUI rebuilds the rows and
 * CheckMatchingButtons toggles the buttons that match the tool's current values. A button click
 * takes the tool's CreationXML, replaces the width, dash or line-end values in it and raises
 * ToolChanged with the new XML. The panel does not change the tool itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DraveZo;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.Model.ToolsetConfig;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    /// <summary>
    /// The class for the line properties panel available for Notebook pen tools
    /// </summary>
    public partial class LinePropertiesPanel : BoardGrid, ISizingComponent
    {
        /// <summary>
        /// line style row
        /// </summary>
        private const int RowLineStyle = 3;

        /// <summary>
        /// line start side marker menu row
        /// </summary>
        private const int RowStartMarkers = 5;

        /// <summary>
        /// line end side marker menu row
        /// </summary>
        private const int RowEndMarkers = 7;

        /// <summary>
        /// Backing delegate for ToolChanged, changed only through the lock-free add/remove below
        /// and read by SendToolChange.
        /// </summary>
        private ToolbarToolSelectedWithXMLHandler m_toolChange;

        private InkTool _inkTool;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        /// <summary>
        /// Line-style support of the tool the current rows were built for; CurrentTool compares
        /// against it to decide whether the rows must be rebuilt.
        /// </summary>
        private bool _bSupportLineStyle;
        
        public event ToolbarToolSelectedWithXMLHandler ToolChanged
        {
            add
            {
                ToolbarToolSelectedWithXMLHandler newEventHandler = null;
                ToolbarToolSelectedWithXMLHandler originalEventHandler = null;

                // Lock-free subscribe: combine the handler with a snapshot of the field and swap
                // it in only if the field still holds that snapshot, retrying if another thread
                // changed it in between, so no concurrent subscription is lost.
                do
                {
                    originalEventHandler = m_toolChange;
                    newEventHandler =
                        (ToolbarToolSelectedWithXMLHandler)System.Delegate.Combine(originalEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_toolChange, newEventHandler,
                    originalEventHandler) != originalEventHandler);
            }
            remove
            {
                ToolbarToolSelectedWithXMLHandler newEventHandler = null;
                ToolbarToolSelectedWithXMLHandler originalEventHandler = null;

                // Same compare-and-swap retry loop as add, using Delegate.Remove so a concurrent
                // add or remove is not overwritten.
                do
                {
                    originalEventHandler = m_toolChange;
                    newEventHandler =
                        (ToolbarToolSelectedWithXMLHandler)System.Delegate.Remove(originalEventHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref m_toolChange, newEventHandler,
                    originalEventHandler) != originalEventHandler);
            }
        }

        public LinePropertiesPanel()
        {
            InitializeComponent();
        }

        public InkTool CurrentTool
        {
            get { return _inkTool; }
            // Assigning a tool rebuilds the rows only when its line-style support differs from the
            // previous tool's; otherwise the existing buttons are kept and only their checked
            // state is refreshed. The value is dereferenced right away, so it must not be null.
            set
            {
                _inkTool = value;
                bool bSupportStyle = _inkTool.SupportsProperty(InkTool.Property.LineStyle);
                if (bSupportStyle != _bSupportLineStyle)
                {
                    GenerateUI();
                    // Updated after GenerateUI; this is safe because GenerateUI asks the tool
                    // directly instead of reading this flag.
                    _bSupportLineStyle = bSupportStyle;
                }
                CheckMatchingButtons();
            }
        }

        #region ISizingComponent Members

        /// <summary>
        /// Applies resource sizes for the given toolbar size and then rebuilds the rows, because
        /// the Add*Row methods do nothing until _dispUtils is set. It reads _inkTool without a null
        /// check, so CurrentTool must be assigned before the first call.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;
            _dispUtils = dispUtils;
            _size = size;
            double leftSpaceWidth = (double)dispUtils.GetResource(size, "LinePropsLeftSpaceWidth");
            double rightSpaceWidth = (double)dispUtils.GetResource(size, "LinePropsRightSpaceWidth");
            double itemNameWidth = (double)dispUtils.GetResource(size, "LinePropsPropNameWidth");
            double middleSpaceWidth = (double)dispUtils.GetResource(size, "LinePropsMiddleSpaceWidth");
            double btnWidth = (double)dispUtils.GetResource(size, "LinePropsBtnWidth");
            double topSpaceHeight = (double)dispUtils.GetResource(size, "LinePropsTopSpaceHeight");
            double contentRowHeight = (double)dispUtils.GetResource(size, "LinePropsContentRowHeight");
            TopSpaceRow.Height = new GridLength(topSpaceHeight);
            // Grid rows 1 to 3 get the content height; row 0 is the top spacer.
            for (int i = 1; i < 4; ++i)
                RowDefinitions[i].Height = new GridLength(contentRowHeight);
            LeftSpaceCol.Width = new GridLength(leftSpaceWidth);
            PropNameCol.Width = new GridLength(itemNameWidth);
            MiddleSpaceCol.Width = new GridLength(middleSpaceWidth);
            // Columns 3 to 10 are the eight button columns, matching the eight width buttons;
            // line-style and line-end rows use only the first five.
            for (int i = 3; i < 11; ++i)
                ColumnDefinitions[i].Width = new GridLength(btnWidth);
            RightSpaceCol.Width = new GridLength(rightSpaceWidth);
            _bSupportLineStyle = _inkTool.SupportsProperty(InkTool.Property.LineStyle);
            GenerateUI();
            CheckMatchingButtons();
        }

        #endregion

        /// <summary>
        /// Returns without changes when no tool is set. Otherwise it clears every child, which
        /// drops the old buttons along with their click handlers, and adds rows in order. The start
        /// and end marker rows are always added together under LineEnd support.
        /// </summary>
        private void GenerateUI()
        {
            if (_inkTool == null)
                return;
            Children.Clear();
            AddThicknessRow();
            if (_inkTool.SupportsProperty(InkTool.Property.LineStyle))
                AddLineStyleRow();
            if (_inkTool.SupportsProperty(InkTool.Property.LineEnd))
            {
                AddLineStartRow();
                AddLineEndRow();
            }
        }

        /// <summary>
        /// Sets IsChecked on each button by comparing it with the current tool. Width buttons are
        /// always checked; style and ending buttons are checked only when the tool supports those
        /// properties.
        /// </summary>
        private void CheckMatchingButtons()
        {
            if (_inkTool == null)
                return;
            foreach (UIElement element in Children)
            {
                if (element is WidthItemButton)
                {
                    WidthItemButton widthItemButton = element as WidthItemButton;
                    widthItemButton.CheckOnMatch(_inkTool);
                }
                if (_inkTool.SupportsProperty(InkTool.Property.LineStyle) && element is LineStyleButton)
                {
                    LineStyleButton lineStyleButton = element as LineStyleButton;
                    lineStyleButton.CheckOnMatch(_inkTool);
                }
                if (_inkTool.SupportsProperty(InkTool.Property.LineEnd) && element is LineEndingButton)
                {
                    LineEndingButton lineEndingButton = element as LineEndingButton;
                    lineEndingButton.CheckOnMatch(_inkTool);
                }
            }
        }

        /// <summary>
        /// Row 1: label in column 1, then a border across all 12 columns, then width buttons 0 to 7
        /// in columns 3 to 10. The border is added before the buttons so that, in WPF's default
        /// child order, it is drawn behind them.
        /// </summary>
        private void AddThicknessRow()
        {
            if (_dispUtils == null)
                return;
            TextBlock thicknessRowNameBlock = new TextBlock();
            thicknessRowNameBlock.Text = StringConstants.STR_PROPERTIES_PANEL_THICKNESS;
            thicknessRowNameBlock.Style = (Style)_dispUtils.GetResource(_size, "LinePropsNameStyle");
            Children.Add(thicknessRowNameBlock);
            Grid.SetColumn(thicknessRowNameBlock, 1);
            Grid.SetRow(thicknessRowNameBlock, 1);

            Border thicknessRowBorder = new Border();
            thicknessRowBorder.Style = (Style)_dispUtils.GetResource(_size, "toolPropertiesBorderStyle");
            thicknessRowBorder.Margin = (Thickness)_dispUtils.GetResource(_size, "ThicknessRowBorderMargin");
            Children.Add(thicknessRowBorder);
            Grid.SetRow(thicknessRowBorder, 1);
            Grid.SetColumn(thicknessRowBorder, 0);
            Grid.SetColumnSpan(thicknessRowBorder, 12);
            for (int i = 0; i < 8; ++i)
            {
                // The index i selects the width preset; for example i = 2 goes in column 5 with
                // automation id INK_NB_WIDTH_2.
                WidthItemButton wib = new WidthItemButton(i);
                wib.UpdateComponentSize(_dispUtils, _size);
                Grid.SetColumn(wib, 3 + i);
                Grid.SetRow(wib, 1);
                wib.Click += new RoutedEventHandler(wib_Click);
                Children.Add(wib);
                System.Windows.Automation.AutomationProperties.SetAutomationId(wib, "INK_NB_WIDTH_" + i);
            }
        }

        /// <summary>
        /// Row 2: same layout as the thickness row, with five dash-pattern buttons in columns 3 to
        /// 7.
        /// </summary>
        private void AddLineStyleRow()
        {
            if (_dispUtils == null)
                return;
            TextBlock lineStyleRowNameBlock = new TextBlock();
            lineStyleRowNameBlock.Text = StringConstants.STR_PROPERTIES_PANEL_STYLE;
            lineStyleRowNameBlock.Style = (Style)_dispUtils.GetResource(_size, "LinePropsNameStyle");
            Children.Add(lineStyleRowNameBlock);
            Grid.SetColumn(lineStyleRowNameBlock, 1);
            Grid.SetRow(lineStyleRowNameBlock, 2);

            Border lineStyleRowBorder = new Border();
            lineStyleRowBorder.Style = (Style)_dispUtils.GetResource(_size, "toolPropertiesBorderStyle");
            lineStyleRowBorder.Margin = (Thickness)_dispUtils.GetResource(_size, "ThicknessRowBorderMargin");
            Children.Add(lineStyleRowBorder);
            Grid.SetRow(lineStyleRowBorder, 2);
            Grid.SetColumn(lineStyleRowBorder, 0);
            Grid.SetColumnSpan(lineStyleRowBorder, 12);
            for (int i = 0; i < 5; ++i)
            {
                // GetLineStyle maps 0 to solid (null array), 1 to big dash, 2 to dots, 3 to
                // dash-dot and 4 to dot-dot-dash.
                LineStyleButton lineStyleButton = new LineStyleButton(LineStyleButton.GetLineStyle(i));
                lineStyleButton.UpdateComponentSize(_dispUtils, _size);
                lineStyleButton.Click += new RoutedEventHandler(lsb_Click);
                Grid.SetRow(lineStyleButton, 2);
                Grid.SetColumn(lineStyleButton, 3 + i);
                Children.Add(lineStyleButton);
                System.Windows.Automation.AutomationProperties.SetAutomationId(lineStyleButton, "INK_NB_LINE_STYLE_" + i);
            }
        }

        /// <summary>
        /// Row 3: start-marker buttons. These use the same marker list as the end row but are built
        /// with true, which leb_Click reads back through IsStart.
        /// </summary>
        private void AddLineStartRow()
        {
            if (_dispUtils == null)
                return;
            TextBlock lineEndStartNameBlock = new TextBlock();
            lineEndStartNameBlock.Text = StringConstants.STR_PROPERTIES_PANEL_START;
            lineEndStartNameBlock.Style = (Style)_dispUtils.GetResource(_size, "LinePropsNameStyle");
            Children.Add(lineEndStartNameBlock);
            Grid.SetColumn(lineEndStartNameBlock, 1);
            Grid.SetRow(lineEndStartNameBlock, 3);
            Border lineStartRowBorder = new Border();
            lineStartRowBorder.Style = (Style)_dispUtils.GetResource(_size, "toolPropertiesBorderStyle");
            lineStartRowBorder.Margin = (Thickness)_dispUtils.GetResource(_size, "ThicknessRowBorderMargin");
            Children.Add(lineStartRowBorder);
            Grid.SetRow(lineStartRowBorder, 3);
            Grid.SetColumn(lineStartRowBorder, 0);
            Grid.SetColumnSpan(lineStartRowBorder, 12);
            for (int i = 0; i < 5; ++i)
            {
                // Reads the first five entries of LineEndingMarkerList, so the list must hold at
                // least five markers.
                LineEndingButton lineEndingButton = new LineEndingButton(LineEndingButton.LineEndingMarkerList[i], true);
                lineEndingButton.Click += new RoutedEventHandler(leb_Click);
                lineEndingButton.UpdateComponentSize(_dispUtils, _size);
                Grid.SetRow(lineEndingButton, 3);
                Grid.SetColumn(lineEndingButton, i + 3);
                Children.Add(lineEndingButton);
                System.Windows.Automation.AutomationProperties.SetAutomationId(lineEndingButton, "INK_NB_LINE_END_" + LineEndingButton.LineEndingMarkerList[i]);
            }
        }

        /// <summary>
        /// Row 4: end-marker buttons, built with false so clicks update the line's end side.
        /// </summary>
        private void AddLineEndRow()
        {
            if (_dispUtils == null)
                return;
            TextBlock lineEndEndNameBlock = new TextBlock();
            lineEndEndNameBlock.Text = StringConstants.STR_PROPERTIES_PANEL_END;
            lineEndEndNameBlock.Style = (Style)_dispUtils.GetResource(_size, "LinePropsNameStyle");
            Children.Add(lineEndEndNameBlock);
            Grid.SetColumn(lineEndEndNameBlock, 1);
            Grid.SetRow(lineEndEndNameBlock, 4);

            Border lineEndRowBorder = new Border();
            lineEndRowBorder.Style = (Style)_dispUtils.GetResource(_size, "toolPropertiesBorderStyle");
            lineEndRowBorder.Margin = (Thickness)_dispUtils.GetResource(_size, "ThicknessRowBorderMargin");
            Children.Add(lineEndRowBorder);
            Grid.SetRow(lineEndRowBorder, 4);
            Grid.SetColumn(lineEndRowBorder, 0);
            Grid.SetColumnSpan(lineEndRowBorder, 12);
            for (int i = 0; i < 5; ++i)
            {
                LineEndingButton lineEndingButton = new LineEndingButton(LineEndingButton.LineEndingMarkerList[i], false);
                lineEndingButton.Click += new RoutedEventHandler(leb_Click);
                lineEndingButton.UpdateComponentSize(_dispUtils, _size);
                Grid.SetRow(lineEndingButton, 4);
                Grid.SetColumn(lineEndingButton, i + 3);
                Children.Add(lineEndingButton);
                System.Windows.Automation.AutomationProperties.SetAutomationId(lineEndingButton, "INK_NB_LINE_END_" + LineEndingButton.LineEndingMarkerList[i]);
            }
        }

        /// <summary>
        /// Raises ToolChanged with a null sender and the new creation XML; nothing happens when
        /// there are no subscribers.
        /// </summary>
        private void SendToolChange(string xml)
        {
            if (m_toolChange != null)
                m_toolChange(null, xml);
        }

        /// <summary>
        /// Rewrites only the start or end marker in the tool's creation XML, chosen by the button's
        /// IsStart flag. Nothing is sent when the tool has no creation XML.
        /// </summary>
        private void leb_Click(object sender, RoutedEventArgs e)
        {
            LineEndingButton leb = sender as LineEndingButton;
            if (leb != null)
            {
                string sCreationXML = _inkTool.CreationXML;
                if (!string.IsNullOrEmpty(sCreationXML))
                {
                    sCreationXML = ToolChangeXMLUtilities.ReplaceLineEndProperties(sCreationXML, leb.IsStart, leb.MarkerType);
                    SendToolChange(sCreationXML);
                }
            }
        }

        /// <summary>
        /// Style changes apply only to polyline tools: the current pen width is kept and the
        /// button's dash array is substituted (null for solid).
        /// </summary>
        private void lsb_Click(object sender, RoutedEventArgs e)
        {
            LineStyleButton lsb = sender as LineStyleButton;
            if (lsb != null)
            {
                PolylineInkTool polylineInkTool = _inkTool as PolylineInkTool;
                if (polylineInkTool != null)
                {
                    string sCreationXML = _inkTool.CreationXML;
                    if (!string.IsNullOrEmpty(sCreationXML))
                    {
                        sCreationXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(sCreationXML, polylineInkTool.PenWidth, lsb.DashArray);
                        SendToolChange(sCreationXML);
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of lsb_Click: the clicked button's width is applied and the tool's current
        /// dash array is kept. The dash array stays null for tools that are not polylines.
        /// </summary>
        private void wib_Click(object sender, RoutedEventArgs e)
        {
            WidthItemButton wib = sender as WidthItemButton;
            if (wib != null)
            {
                List<double> dashArray = null;
                PolylineInkTool polylineInkTool = _inkTool as PolylineInkTool;
                if (polylineInkTool != null)
                    dashArray = polylineInkTool.DashArray;
                string sCreationXML = _inkTool.CreationXML;
                if (!string.IsNullOrEmpty(sCreationXML))
                {
                    sCreationXML = ToolChangeXMLUtilities.ReplaceLineWidthAndDash(sCreationXML, wib.PenWidth, dashArray);
                    SendToolChange(sCreationXML);
                }
            }
        }

    }
}
