/*
 * Builds a grid of colour swatch buttons from a fixed colour table, plus a row of up to eight
 * recently chosen colours, and raises ColorSelected when any of them is clicked.
 * UpdateComponentSize stores the display helper and size, styles the caption and rebuilds the
 * swatches. AddToMostRecent reads those stored values, so it depends on UpdateComponentSize having
 * run first; this holds because clicks come only from buttons that UpdateComponentSize or
 * AddToMostRecent created. Setting CurrentTool, and each rebuild, re-checks every swatch and
 * recent button against the tool.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation;
using InkToolbars.Events;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.NBPenPropertiesPanels
{
    /// <summary>
    /// Interaction logic for NBColorPanel.xaml
    /// </summary>
    public partial class NBColorPanel : UserControl, ISizingComponent
    {
        #region Fields
        /// <summary>
        /// The grid is used as eight columns by eight rows. Swatches fill columns 1 to 8 starting
        /// at row 0, and recent colours sit in row LayoutRows - 2, which is row 6.
        /// </summary>
        private const int LayoutCols = 8;
        private const int LayoutRows = 8;

        private List<ColorSelectorButton> _colourSwatches = new List<ColorSelectorButton>(40);
        private List<ColorSelectorButton> _mostRecentColours = new List<ColorSelectorButton>(8);

        /// <summary>
        /// Forty entries, placed in rows of LayoutCols, so they fill swatch rows 0 to 4. Each
        /// string must be parseable by ColorConverter, or enumerating Colours throws.
        /// </summary>
        private static string[] _colours = {
                    "Black",    "#a52a00", "#004040",  "#005500", "#00005e", "#00008b", "#4b0082", "#282828",
                    "#8b0000",  "#ff6820", "#8b8b00",  "#009300", "#388e8e", "#0000ff", "#7b7bc0", "#666666",
                    "#ff0000",  "#ffad5b", "#32cd32",  "#3cb371", "#7fffd4", "#7d9ec0", "#800080", "#808080", 
                    "#ffc0cb",  "#ffd700", "#ffff00",  "#00ff00", "#40e0d0", "#c0ffff", "#480048", "#c0c0c0",
                    "#ffe4e1",  "#d2b48c", "#ffffe0",  "#98fb98", "#afeeee", "#68838b", "#e6e6fa", "White"
                 };
        #endregion

        #region Events
        internal event ColorSelectedHandler ColorSelected;
        #endregion

        #region Public interface
        public NBColorPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting the tool immediately updates which buttons show as checked; the getter only
        /// returns the stored tool.
        /// </summary>
        public InkTool CurrentTool
        {
            set
            {
                _inkTool = value;
                CheckMatchingColour();
            }
            get { return _inkTool; }
        }

        /// <summary>
        /// Raises ColorSelected with the button's colour, then records that colour as recent.
        /// </summary>
        private void csb_Click(object sender, RoutedEventArgs e)
        {
            ColorSelectorButton csb = sender as ColorSelectorButton;

            if (csb != null)
            {
                if (ColorSelected != null && sender is ColorSelectorButton)
                {
                    ColorSelected(this, new ColorSelectedEventArgs(csb.Color));
                }

                AddToMostRecent(csb.Color);
            }
        }

        public new void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            FlowDirection = dispUtils.FlowDirection;

            _dispUtils = dispUtils;
            _size = size;

            // update components with resource values
            Style textStyle = (Style)dispUtils.GetResource(size, "PropertiesPanelTextStyle");
            double fontSize = (double)dispUtils.GetResource(size, "doublePropertiesPanelFontSize");

            tbRecentColours.Text = StringConstants.STR_PROPERTIES_PANEL_RECENT_COLORS;
            tbRecentColours.Style = textStyle;
            tbRecentColours.FontSize = fontSize;

            // create grid of colours
            CreateColourUI();
        }
        #endregion

        #region Private implementation
        private ToolbarSize _size;
        private DisplayUtils _dispUtils;

        private InkTool _inkTool;

        void CheckMatchingColour()
        {
            // Check Swatches
            foreach (ColorSelectorButton csb in _colourSwatches)
            {
                csb.CheckOnMatch(_inkTool);
            }

            // Check Recent
            foreach (ColorSelectorButton csb in _mostRecentColours)
            {
                csb.CheckOnMatch(_inkTool);
            }
        }

        /// <summary>
        /// A colour already in the recent row returns early without changing the order. Otherwise
        /// the oldest buttons are dropped until seven remain, so there are at most eight after the
        /// add, one per column from 1 to 8. For example, with eight recent colours, the first one
        /// is removed from both the list and the grid before the new one is appended at the end.
        /// </summary>
        void AddToMostRecent(Color c)
        {
            // Check for match
            foreach (ColorSelectorButton csb in _mostRecentColours)
            {
                if (csb.Matches(c))
                    return;
            }

            // Remove extras 
            while (_mostRecentColours.Count > (LayoutCols - 1))
            {
                ColorSelectorButton toRemove = _mostRecentColours.First();
                _mostRecentColours.Remove(toRemove);
                colorSelectorGrid.Children.Remove(toRemove);
            }

            // Add to list
            ColorSelectorButton csbAdd = new ColorSelectorButton(c,
                                                                "penTrayColorIconsSize",
                                                                "ToolbarBoardColorButtonStyle");
            csbAdd.Click += new RoutedEventHandler(csb_Click);
            csbAdd.UpdateComponentSize(_dispUtils, _size);

            // Add to list
            _mostRecentColours.Add(csbAdd);
            colorSelectorGrid.Children.Add(csbAdd);

            // do the UI
            LayoutMostRecent();

            // The id uses Color.ToString, which gives a hex form such as #FF000000 for black.
            AutomationProperties.SetAutomationId(csbAdd, "INK_NB_COLOR_" + c);
        }

        /// <summary>
        /// Layout the cached recent colours, making sure it never overlaps the normal grid
        /// </summary>
        void LayoutMostRecent()
        {
            // Positions follow list order, so the oldest recent colour lands in column 1 and the
            // newest in the highest column.
            int nRow = LayoutRows - 2;
            int nCol = 1;

            foreach (ColorSelectorButton csb in _mostRecentColours)
            {
                Grid.SetRow(csb, nRow);
                Grid.SetColumn(csb, nCol++);
            }
        }

        /// <summary>
        /// Only swatch buttons are removed, so the recent-colour buttons stay in the grid across
        /// rebuilds.
        /// </summary>
        void RemoveColourButtons()
        {
            // Remove buttons from grid
            foreach (ColorSelectorButton csb in _colourSwatches)
            {
                colorSelectorGrid.Children.Remove(csb);
            }
            _colourSwatches.Clear();
        }

        /// <summary>
        /// The old swatches are cleared first so that repeated calls do not stack duplicate
        /// buttons. The column counter wraps after LayoutCols: index 7 goes to row 0 column 8,
        /// index 8 to row 1 column 1, and index 9 to row 1 column 2.
        /// </summary>
        void CreateColourUI()
        {
            int nCurrentRow = 0;
            int nCurrentCol = 1;

            RemoveColourButtons();

            foreach (var itemColor in Colours)
            {
                ColorSelectorButton csb = new ColorSelectorButton(itemColor,
                                                                    "penTrayColorIconsSize",
                                                                    "ToolbarBoardColorButtonStyle");

                csb.Click += csb_Click;

                Grid.SetRow(csb, nCurrentRow);
                Grid.SetColumn(csb, nCurrentCol);

                _colourSwatches.Add(csb);
                colorSelectorGrid.Children.Add(csb);

                // Each new button is sized with the stored display values, so _dispUtils and _size
                // must already be set.
                csb.UpdateComponentSize(_dispUtils, _size);

                nCurrentCol += 1;

                if (nCurrentCol > (LayoutCols))
                {
                    nCurrentCol = 1;
                    nCurrentRow += 1;
                }
            }

            CheckMatchingColour();
        }

        /// <summary>
        /// Parses one table entry per step and does so lazily, so a bad entry fails only when
        /// enumeration reaches it.
        /// </summary>
        IEnumerable<Color> Colours
        {
            get
            {
                for (int i = 0; i < _colours.Length; ++i)
                {
                    var colorbuff = (Color)ColorConverter.ConvertFromString(_colours[i]);
                    yield return colorbuff;
                }
            }
        }
        
        private void BoardToggleButton_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
