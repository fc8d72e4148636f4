/*
 * Builds a picker of hexagon cells in a canvas, with the recent-colour buttons stacked below it,
 * all inside a BoardGrid. Board taps arrive through the grid's Click and mouse releases through
 * the canvas; both go to PickAt, which finds the cell under the point and hands its colour to
 * Pick. Pick moves the colour to the front of the recent list, rebuilds the recent buttons, marks
 * the current colour, then raises RecentColorsUpdated and ColorSelected in that order.
 * UpdateComponentSize reads a new cell length and rebuilds every cell, so all layout scales with
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>
    /// Colour picker popout of the pen panel: a honeycomb of hexagons (white in the middle, hues
    /// around it getting stronger towards the rim), a row of greys, and a row of the recently
    /// picked colours. A tap picks the colour and puts it first among the recent ones.
    /// </summary>
    public partial class ColorPickerCtrl : UserControl, IPopoutPanel, ISizingComponent
    {
        /// <summary>
        /// Six rings around the centre give 1 + 3·6·7 = 127 colour cells.
        /// </summary>
        private const int Rings = 6;
        /// <summary>
        /// Grey values are 255·i/8 in integer steps: 0, 31, 63, …, 255.
        /// </summary>
        private const int GreyCount = 9;
        private const int MaxRecentColors = 8;

        public event ColorSelectedHandler ColorSelected;
        public event RecentColorsUpdatedHandler RecentColorsUpdated;

        private readonly BoardGrid _grid = new BoardGrid();
        private readonly Canvas _honeycomb = new Canvas();
        private readonly StackPanel _recentPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
        private readonly List<Hexagon> _cells = new List<Hexagon>();
        private List<Color> _recentColors = new List<Color>();
        private Color _currentColor;
        /// <summary>
        /// Set when a recent button reports a pointer, and read when that button's Click fires.
        /// </summary>
        private int _lastPointerId = 0;
        private double _cellLength = 18.0;
        /// <summary>
        /// Null until the first UpdateComponentSize; recent buttons built before then keep their
        /// own size.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        public ColorPickerCtrl()
        {
            StackPanel stack = new StackPanel();
            stack.Children.Add(_honeycomb);
            stack.Children.Add(_recentPanel);
            _grid.Children.Add(stack);
            Content = _grid;

            // The click location is in grid coordinates and must be translated into the canvas
            // before hit-testing cells.
            _grid.Click += (s, e) =>
            {
                BoardGridClickEventArgs args = e as BoardGridClickEventArgs;
                if (args != null)
                {
                    PickAt(_grid.TranslatePoint(args.Location, _honeycomb), args.PointerId);
                }
            };
            // Mouse input has no board pointer, so it picks with pointer id 0.
            _honeycomb.MouseLeftButtonUp += (s, e) => PickAt(e.GetPosition(_honeycomb), 0);
            BuildHoneycomb();
        }

        /// <summary>
        /// Places cells by axial coordinates (q, s), rows 1.5·r apart and cells √3·r wide. With r =
        /// 9, w ≈ 15.59, originX ≈ 101.3 and originY = 6·13.5 + 9 = 90.
        /// </summary>
        private void BuildHoneycomb()
        {
            _honeycomb.Children.Clear();
            _cells.Clear();
            double r = _cellLength / 2.0;
            double w = Math.Sqrt(3) * r;
            double originX = (2 * Rings + 1) * w / 2.0;
            double originY = Rings * 1.5 * r + r;
            for (int q = -Rings; q <= Rings; q++)
            {
                // Limiting s this way keeps |q + s| within Rings as well, so the cells form a
                // hexagon rather than a rhombus.
                for (int s = Math.Max(-Rings, -q - Rings); s <= Math.Min(Rings, -q + Rings); s++)
                {
                    int ring = Math.Max(Math.Abs(q), Math.Max(Math.Abs(s), Math.Abs(q + s)));
                    double cx = originX + w * (q + s / 2.0);
                    double cy = originY + 1.5 * r * s;
                    // Atan2 gives −180 to 180 degrees; adding 360 and taking the remainder maps it
                    // into 0 to 360, so the cell to the right of the centre gets hue 0.
                    double hue = (Math.Atan2(cy - originY, cx - originX) * 180.0 / Math.PI + 360.0) % 360.0;
                    // Lightness falls with the ring: ring 1 gives about 0.917 and the outer ring
                    // 0.5.
                    Color c = ring == 0 ? Colors.White : new HSLColor { H = hue, S = 1.0, L = 1.0 - 0.5 * ring / Rings }.ToColor();
                    AddCell(c, cx - r, cy - r);
                }
            }
            // originY·2 is the bottom edge of the outer ring, so the grey row starts half a radius
            // below it.
            double greyTop = originY * 2 + r / 2.0;
            for (int i = 0; i < GreyCount; i++)
            {
                byte v = (byte)(255 * i / (GreyCount - 1));
                // This works out to a centre of originX + (i − 4)·w, so the middle grey (i = 4)
                // sits under the white cell.
                AddCell(Color.FromRgb(v, v, v), originX - (GreyCount / 2.0 - i) * w - r + w / 2.0, greyTop);
            }
            // 2·originX equals 13 cell widths, which is the widest row.
            _honeycomb.Width = originX * 2;
            _honeycomb.Height = greyTop + _cellLength;
            MarkCurrent();
        }

        private void AddCell(Color c, double left, double top)
        {
            Hexagon cell = new Hexagon { Length = _cellLength, Fill = new SolidColorBrush(c), StrokeThickness = 1 };
            Canvas.SetLeft(cell, left);
            Canvas.SetTop(cell, top);
            _cells.Add(cell);
            _honeycomb.Children.Add(cell);
        }

        /// <summary>
        /// The first cell whose drawn shape contains the point wins. A point in a gap or outside
        /// the canvas picks nothing.
        /// </summary>
        private void PickAt(Point pt, int pointerId)
        {
            foreach (Hexagon cell in _cells)
            {
                Point local = _honeycomb.TranslatePoint(pt, cell);
                if (cell.RenderedGeometry.FillContains(local))
                {
                    Pick(((SolidColorBrush)cell.Fill).Color, pointerId);
                    return;
                }
            }
        }

        /// <summary>
        /// Removing before inserting keeps each colour once. With [A, B, C], picking B gives [B, A,
        /// C]. A ninth distinct colour drops the last one.
        /// </summary>
        private void Pick(Color c, int pointerId)
        {
            _currentColor = c;
            _recentColors.Remove(c);
            _recentColors.Insert(0, c);
            if (_recentColors.Count > MaxRecentColors)
            {
                _recentColors.RemoveRange(MaxRecentColors, _recentColors.Count - MaxRecentColors);
            }
            BuildRecentButtons();
            MarkCurrent();

            if (RecentColorsUpdated != null)
            {
                // Listeners get a copy, so later picks do not change the list they hold.
                RecentColorsUpdated(this, new RecentColorsUpdatedEventArgs(new List<Color>(_recentColors)));
            }
            if (ColorSelected != null)
            {
                ColorSelected(this, new ColorSelectedEventArgs(c, true, pointerId));
            }
        }

        private void BuildRecentButtons()
        {
            _recentPanel.Children.Clear();
            foreach (Color c in _recentColors)
            {
                ColorButton btn = new ColorButton { IsRecentPen = true, Color = c };
                btn.PointerIDReceived += id => _lastPointerId = id;
                // The button picks with the pointer id last reported by any recent button.
                btn.Click += (s, e) => Pick(btn.Color, _lastPointerId);
                if (_dispUtils != null)
                {
                    btn.UpdateComponentSize(_dispUtils, _size);
                }
                _recentPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// Matching is exact colour equality. Matched cells get a black outline and all others a
        /// transparent one.
        /// </summary>
        private void MarkCurrent()
        {
            foreach (Hexagon cell in _cells)
            {
                cell.IsChecked = ((SolidColorBrush)cell.Fill).Color == _currentColor;
                cell.Stroke = cell.IsChecked ? Brushes.Black : Brushes.Transparent;
            }
            foreach (ColorButton btn in _recentPanel.Children)
            {
                btn.CheckOnMatch(_currentColor);
            }
        }

        public void SetRecentColors(List<Color> colorList)
        {
            // The list is copied and is not trimmed to MaxRecentColors until the next Pick.
            _recentColors = colorList != null ? new List<Color>(colorList) : new List<Color>();
            BuildRecentButtons();
            MarkCurrent();
        }

        public void SetCurrentTool(InkTool tool)
        {
            // Other tool types keep the previous colour, but the marks are still refreshed.
            if (tool is PolylineInkTool)
            {
                _currentColor = (tool as PolylineInkTool).PenColor;
            }
            else if (tool is CustomInkTool)
            {
                _currentColor = (tool as CustomInkTool).Color;
            }
            MarkCurrent();
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;
            // The resource must hold a double for this cast to succeed.
            _cellLength = (double)dispUtils.GetResource(size, "cpColorButtonSize");
            BuildHoneycomb();
            BuildRecentButtons();
            MarkCurrent();
        }

        #region IPopoutPanel

        public AttachmentPointDirection AttachmentPointDirection
        {
            get { return AttachmentPointDirection.Right; }
        }

        /// <summary>The arrow points at the middle of the picker; the setter is ignored.</summary>
        public double AttachmentPointOffset
        {
            // Before the control is loaded there is no height yet, so a fixed offset of 100 is
            // used.
            get { return IsLoaded ? ActualHeight / 2.0 : 100.0; }
            set { }
        }

        public void Showing()
        {
        }

        public void PanelHiding()
        {
        }

        public void AddingAsChild(ToolbarConsumer consumer)
        {
        }

        public void RemovingAsChild(ToolbarConsumer consumer)
        {
        }

        #endregion
    }
}
