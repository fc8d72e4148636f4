/*
 * Presents a popout panel for choosing a pen type. It builds one toggle button per entry in
 * Pens.AllTools and places each in a fixed cell of penTypesGrid according to its pen type. A
 * button click re-checks every button against the clicked button's tool, then raises
 * propertyChanged with that tool's XML, its type and the last pointer id reported by any button.
 * UpdateComponentSize scales the margins, divider and titles, and passes the size to each button,
 * which arranges a colour swatch and a label in its own grid. CurrentTool re-syncs the buttons
 * only once the control is loaded; before that the value is only stored, and UpdateComponentSize
 * applies it later.
 */
using InkToolbars.Events;
using InkToolbars.Model;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public partial class PenTypeSelectionCtrl : UserControl, ISizingComponent, IPopoutPanel
    {
        /// <summary>
        /// Cached from the last UpdateComponentSize call, so the values are unset until that call
        /// runs.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        /// <summary>
        /// Backing field for CurrentTool; it may be null, and a null value leaves every button
        /// unchecked once applied.
        /// </summary>
        private InkTool _inkTool;

        public InkTool CurrentTool
        {
            get { return _inkTool; }
            set {
                // Before the control is loaded, the tool is only stored; UpdateComponentSize later
                // calls CheckOnMatch on each button with it.
                if (this.IsLoaded)
                {
                    // A change is detected by PenType alone, so assigning a different tool of the
                    // same pen type does not re-check the buttons. A null on either side always
                    // triggers SelectPenType, and SelectPenType(null) unchecks every button
                    // because Matches returns false for null.
                    if(_inkTool == null || value == null || _inkTool.PenType != value.PenType)
                    {
                        SelectPenType(value);
                    }
                }
                // SelectPenType works from its argument, so storing the field after the call does
                // not affect which buttons get checked.
                _inkTool = value;
            }
        }

        /// <summary>
        /// Raised only from bptb_Click, always with a null sender, and only when at least one
        /// handler is attached.
        /// </summary>
        public event PenPropertySelectedHandler propertyChanged;

        /// <summary>
        /// InitializeComponent must run first because the named elements used by the next two calls
        /// are created there; GeneratePenTypeUI then fills penTypesGrid with the buttons.
        /// </summary>
        public PenTypeSelectionCtrl()
        {
            this.InitializeComponent();
            TranslateContents();
            GeneratePenTypeUI();
        }

        private void TranslateContents()
        {
            StandardPenTitle.Text = StringConstants.STR_PEN_TYPE_STANDARD;
            NBPenTitle.Text = StringConstants.STR_PEN_TYPE_NOTEBOOK;

            // Titles are flipped to right-to-left only here, at construction, so a later language
            // change is not picked up by this control.
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                StandardPenTitle.FlowDirection = FlowDirection.RightToLeft;
                NBPenTitle.FlowDirection = FlowDirection.RightToLeft;
            }
        }


        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;

            // Every margin below is the raw resource value times this factor; for example, a top
            // margin resource of 8 with a factor of 1.5 gives a 12-pixel row.
            double sizeFactor = dispUtils.GetSizeFactor(size);

            //Margins
            double topMargin = (double)dispUtils.GetResource(size, "doublePenTypeSelectionTopMargin");
            TopMarginRow.Height = new GridLength(topMargin * sizeFactor);

            double bottomMargin = (double)dispUtils.GetResource(size, "doublePenTypeSelectionBottomMargin");
            BottomMarginRow.Height = new GridLength(bottomMargin * sizeFactor);

            double leftMargin = (double)dispUtils.GetResource(size, "doublePenTypeSelectionLeftMargin");
            LeftMarginCol.Width = new GridLength(leftMargin * sizeFactor);

            double rightMargin = (double)dispUtils.GetResource(size, "doublePenTypeSelectionRightMargin");
            RightMarginCol.Width = new GridLength(rightMargin * sizeFactor);

            //buttons
            foreach (var child in penTypesGrid.Children)
            {
                var button = child as PenTypeWithNameButton;
                if (button != null)
                {
                    button.UpdateComponentSize(_dispUtils, _size);
                    // Re-applies the stored tool so that a CurrentTool set before loading still
                    // ends up checked.
                    button.CheckOnMatch(_inkTool);
                }
            }
            // The divider's right margin is twice its left margin; with a left margin of 10 and a
            // factor of 1, it gets 10 on the left and 20 on the right.
            VerticalDivider.Margin = new Thickness(leftMargin * sizeFactor, 0, leftMargin * 2 * sizeFactor, 0);

            StandardPenTitle.Style = (Style)dispUtils.GetResource(size, "PenTypeSelectionTitleStyle");
            NBPenTitle.Style = (Style)dispUtils.GetResource(size, "PenTypeSelectionTitleStyle");

        }

        /// <summary>
        /// Sets each button's checked state to whether it matches the given tool. More than one
        /// button can end up checked if several match by class.
        /// </summary>
        private void SelectPenType(InkTool tool)
        {
            foreach(var child in penTypesGrid.Children)
            {
                var button = child as PenTypeWithNameButton;
                if (button != null)
                {
                    button.CheckOnMatch(tool);
                }
            }
        }

        private void GeneratePenTypeUI()
        {
            // Buttons are placed in columns 1, 3 and 4 and rows 2 to 4. A pen type not listed in
            // the switch keeps the grid's default cell of column 0, row 0.
            for (int i = 0; i < Pens.AllTools.Length; i++)
            {
                var button = new PenTypeWithNameButton(Pens.AllTools[i]);
                button.Click += bptb_Click;
                button.PointerIDReceived += button_ReceivePointID;

                switch (Pens.AllTools[i].PenType)
                {
                    case PenTypes.Pen:
                        Grid.SetColumn(button, 1);
                        Grid.SetRow(button, 2);
                        break;
                    case PenTypes.Calligraphic:
                        Grid.SetColumn(button, 1);
                        Grid.SetRow(button, 3);
                        break;
                    case PenTypes.Creative:
                        Grid.SetColumn(button, 1);
                        Grid.SetRow(button, 4);
                        break;
                    case PenTypes.Highlighter:
                        Grid.SetColumn(button, 3);
                        Grid.SetRow(button, 2);
                        break;
                    case PenTypes.Magic:
                        Grid.SetColumn(button, 3);
                        Grid.SetRow(button, 3);
                        break;
                    case PenTypes.TextPen:
                        Grid.SetColumn(button, 3);
                        Grid.SetRow(button, 4);
                        break;
                    case PenTypes.Crayon:
                        Grid.SetColumn(button, 4);
                        Grid.SetRow(button, 2);
                        break;
                    case PenTypes.Paintbrush:
                        Grid.SetColumn(button, 4);
                        Grid.SetRow(button, 3);
                        break;
                    case PenTypes.ShapeRecognition:
                        Grid.SetColumn(button, 4);
                        Grid.SetRow(button, 4);
                        break;
                    default:
                        break;
                }

                penTypesGrid.Children.Add(button);

                // The automation id uses the full (not short) label in upper case, so two tools
                // with the same label would share an id.
                AutomationProperties.SetAutomationId(button, "INK_PEN_TYPE_" + Pens.AllTools[i].GetToolLabel(false).ToUpperInvariant());
            }
        }

        /// <summary>
        /// Uses Matches rather than reference equality, so every button whose tool matches the
        /// clicked tool's class is checked and all others are unchecked.
        /// </summary>
        void bptb_Click(object sender, RoutedEventArgs e)
        {
            var clickedButton = sender as PenTypeWithNameButton;
            if (clickedButton != null)
            {
                InkTool penTool = clickedButton.PenTool;
                foreach(var child in penTypesGrid.Children)
                {
                    if (child is PenTypeWithNameButton)
                    {

                        (child as PenTypeWithNameButton).IsChecked = (child as PenTypeWithNameButton).Matches(penTool);
                    }
                }
                if (propertyChanged != null)
                {
                    var eventArgs = new PenPropertySelectedEventArgs(PropertyType.PropPenType);

                    eventArgs.PenTypeBaseXML = penTool.ToXML();
                    eventArgs.PenType = penTool.PenType;
                    // This is the id last reported by any button's PointerIDReceived, or 0 if none
                    // has been reported yet.
                    eventArgs.PointerId = _currentPointerId;

                    propertyChanged(null, eventArgs);
                }
            }
        }

        public AttachmentPointDirection AttachmentPointDirection
        {
            get { return AttachmentPointDirection.Top; }
        }

        /// <summary>
        /// The offset is the vertical centre of penTypesGrid in this control's coordinates. For
        /// example, a grid 200 high starting 20 down gives 120. Before loading, the fixed fallback
        /// 100 is returned, and assignments are ignored.
        /// </summary>
        public double AttachmentPointOffset
        {
            get
            {
                if (this.IsLoaded)
                {
                    var point = new Point(penTypesGrid.ActualWidth / 2, penTypesGrid.ActualHeight / 2);
                    point = penTypesGrid.TranslatePoint(point, this);
                    return point.Y;
                }
                return 100;
            }
            set { }
        }

        public void Showing() 
        {
            
        }

        public void PanelHiding() { }

        public void AddingAsChild(ToolbarConsumer consumer) { }

        public void RemovingAsChild(ToolbarConsumer consumer) { }

        /// <summary>
        /// A single value shared by all buttons and overwritten by whichever one last reported a
        /// pointer.
        /// </summary>
        private int _currentPointerId = 0;

        private void button_ReceivePointID(int pointID)
        {
            _currentPointerId = pointID;
        }

    }

    /// <summary>
    /// Toggle button representing one InkTool, showing a colour swatch followed by the tool's
    /// label.
    /// </summary>
    internal class PenTypeWithNameButton : BoardToggleButton, ISizingComponent
    {
        private InkTool _penTool;

        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private Grid _contentGrid;

        public PenTypeWithNameButton(InkTool tool)
        {
            _penTool = tool;
            CreateContentGrid();
        }

        /// <summary>
        /// Sizes the button immediately; the panel above uses the single-argument constructor and
        /// sizes the buttons later through UpdateComponentSize.
        /// </summary>
        public PenTypeWithNameButton(InkTool tool, DisplayUtils dispUtils, ToolbarSize size)
            : this(tool)
        {
            _dispUtils = dispUtils;
            _size = size;
            UpdateComponentSize(dispUtils, size);
        }

        public InkTool PenTool { get { return _penTool; } }

        /// <summary>
        /// The four columns hold left spacing, the swatch, a gap and the label. UpdateComponentSize
        /// indexes the first three by position, so this order must be kept.
        /// </summary>
        private void CreateContentGrid()
        {
            _contentGrid = new Grid();
            _contentGrid.HorizontalAlignment = HorizontalAlignment.Left;
            _contentGrid.VerticalAlignment = VerticalAlignment.Center;
            _contentGrid.ShowGridLines = false;

            var colDef1 = new ColumnDefinition();
            var colDef2 = new ColumnDefinition();
            var colDef3 = new ColumnDefinition();
            var colDef4 = new ColumnDefinition();

            // Only the label column is auto-sized here; the other three keep their default width
            // until UpdateComponentSize sets fixed widths.
            colDef4.Width = GridLength.Auto;

            _contentGrid.ColumnDefinitions.Add(colDef1);
            _contentGrid.ColumnDefinitions.Add(colDef2);
            _contentGrid.ColumnDefinitions.Add(colDef3);
            _contentGrid.ColumnDefinitions.Add(colDef4);

            var rowDef1 = new RowDefinition();
            _contentGrid.RowDefinitions.Add(rowDef1);

            //Colour swatch
            var colourRect = new Rectangle();
            _contentGrid.Children.Add(colourRect);
            Grid.SetColumn(colourRect, 1);

            //Text
            var textBlock = new TextBlock();
            _contentGrid.Children.Add(textBlock);
            Grid.SetColumn(textBlock, 3);

            Content = _contentGrid;

        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;

            double sizeFactor = dispUtils.GetSizeFactor(size);
            Height = (double)dispUtils.GetResource(size, "doublePenTypeBtnHeight") * sizeFactor;
            Width = (double)dispUtils.GetResource(size, "doublePenTypeBtnWidth") * sizeFactor;

            //Slightly taller buttons in extra small size - artificially inflated for MT requirements
            if (size == ToolbarSize.ExtraSmall)
            {
                // The 5 pixels are added after scaling, so they do not grow with the size factor.
                Height += 5;
            }

            _contentGrid.ColumnDefinitions[0].Width = new GridLength((double)dispUtils.GetResource(size, "penTypeLeftSpace"));

            double colourSwatchSize = (double)dispUtils.GetResource(size, "penTypeSize");
            _contentGrid.ColumnDefinitions[1].Width = new GridLength(colourSwatchSize);

            double rightSpaceWidth = (double)dispUtils.GetResource(size, "penTypeBtnSpace");
            _contentGrid.ColumnDefinitions[2].Width = new GridLength(rightSpaceWidth);

            // TryFindResource returns null when the key is missing, which leaves the swatch
            // unfilled.
            var colourBrush = (Brush)TryFindResource(CurrentPenDisplay.GetResourceKeyForPenType(_penTool.GetResourceKey(), false, true));

            foreach (var child in _contentGrid.Children)
            {
                if (child is Rectangle)
                {
                    (child as Rectangle).Width = colourSwatchSize;
                    (child as Rectangle).Height = colourSwatchSize;
                    (child as Rectangle).Fill = colourBrush;
                }
                else if (child is TextBlock)
                {
                    var textBlock = (child as TextBlock);
                    var localizationUtils = LocalizationUtils.GetInstance();
                    // If there is no localization instance, the code code is empty and the default
                    // name style is chosen below.
                    var iso_Lang = localizationUtils != null ? localizationUtils.GetISO_2Letter().ToLower() : "";

                    //Check for (small) languages where "Notebook highlighter" is too long to fit into pen button
                    //Non-exhaustive list, text overflow will clip text that's too long
                    if (iso_Lang == "fr" || iso_Lang == "ru" || iso_Lang == "fi"  || iso_Lang == "es"  || iso_Lang == "it" || iso_Lang == "et" || 
                        iso_Lang == "da" || iso_Lang == "ms" || iso_Lang == "pt"  ||  iso_Lang == "el" || iso_Lang == "nb" || iso_Lang == "cs" || iso_Lang == "kk" || iso_Lang == "gl" 
                        || (iso_Lang == "sk" && (_size == ToolbarSize.ExtraSmall || _size == ToolbarSize.DoubleExtraSmall))) 
                    {
                        textBlock.Style = (Style)dispUtils.GetResource(size, "PenTypeNameSmallerStyle");
                    }
                    else if (iso_Lang == "uk" && _size == ToolbarSize.DoubleExtraSmall)
                    {
                        textBlock.Style = (Style)dispUtils.GetResource(size, "PenTypeNameSmallestStyle");
                    }
                    else
                    {
                        textBlock.Style = (Style)dispUtils.GetResource(size, "PenTypeNameStyle");
                    }

                    //Needs to be exact number otherwise text can be clipped
                    textBlock.Width = this.Width - colourSwatchSize - rightSpaceWidth - 2;

                    // The short form of the label is used only in the two smallest sizes.
                    textBlock.Text = _penTool.GetToolLabel(size == ToolbarSize.DoubleExtraSmall || size == ToolbarSize.ExtraSmall);
                }
            }

            // The button's own style is set last, after its content has been sized.
            Style = (Style)dispUtils.GetResource(size, "NBToolbarPenTypeButtonStyle");

        }

        public void CheckOnMatch(InkTool tool)
        {
            IsChecked = Matches(tool);
        }

        public bool Matches(InkTool tool)
        {
            // A null tool never matches; otherwise the comparison is delegated to the stored
            // tool's MatchesClass.
            return tool != null && _penTool.MatchesClass(tool);
        }

    }

}
