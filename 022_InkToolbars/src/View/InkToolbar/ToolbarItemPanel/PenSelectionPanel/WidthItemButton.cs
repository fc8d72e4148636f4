/*
 * A pen-width toggle button that shows a line-weight image picked from a fixed table of widths. It
 * works in one of two modes. Buttons whose PenWidth has been set are fixed and check themselves
 * when the tool's width equals theirs. A button that never had PenWidth set is the current-width
 * button: SetCurrentTool gives it the tool's width and checks it only when that width is non-zero,
 * supported and not a default width. Images and styles are applied only after UpdateComponentSize
 * has supplied DisplayUtils.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public class WidthItemButton : BoardToggleButton, ISizingComponent, IToolDisplayComponent
    {
        #region Fields

        private int _index;
        private int _penWidth;

        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private Rectangle _rect = null;

        // Determines whether this is the 'current' width button
        private bool _isCurrentWidthButton;
        private InkTool _currentInkTool;

        /// <summary>
        /// Ascending widths; the index of the nearest entry plus one picks the line_weight_N brush,
        /// so 1 maps to line_weight_1 and 28 to line_weight_8.
        /// </summary>
        private static int[] _penWidths = new int[] { 1, 2, 3, 6, 10, 15, 21, 28 };

        #endregion

        #region Constructors

        public WidthItemButton()
        {
            // Add theme Resources Here
            ResourceDictionary appearanceDictionarySelectorResource = XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/pens_panel_images.xaml");

            if (appearanceDictionarySelectorResource != null)
            {
                this.Resources.MergedDictionaries.Add(appearanceDictionarySelectorResource);
            }

            // Create the rectangle
            this._rect = new Rectangle();
            this.Content = this._rect;

            this.MinWidth = 24;
            this.MinHeight = 24;

            // Every button starts as the current-width button and collapsed until a width is
            // given.
            this._isCurrentWidthButton = true;
            this.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Properties

        public int PenWidth
        {
            get
            {
                return this._penWidth;
            }
            set
            {
                // Assigning through the property turns the button into a fixed one for good;
                // SetCurrentTool calls SetPenWidth directly so the current-width button keeps its
                // mode.
                this._isCurrentWidthButton = false;

                this.SetPenWidth(value);
            }
        }

        private void SetPenWidth(int value)
        {
            this._penWidth = value;

            // A width of 0 only collapses the button and leaves the image index and image
            // unchanged.
            if (this._penWidth == 0)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;

                this.SetNearestIndex();

                this.UpdateComponentSizeInternal();
            }
        }

        #endregion

        #region Methods

        public void Show()
        {
            if (this._isCurrentWidthButton)
            {
                // The current-width button is hidden rather than collapsed, so it keeps its layout
                // space, and it stays hidden while its width is a default width for the tool.
                this.Visibility = IsDefaultPenWidth(this._penWidth, this._currentInkTool) ?
                                  Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        public void Hide()
        {
            if (this._isCurrentWidthButton)
            {
                this.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }

        private void SetNearestIndex()
        {
            int dist = 100;
            int index = -1;

            // Strict less-than keeps the first of two equal distances. A width of 8 is 2 from both
            // 6 and 10, so index 3 (6) wins.
            for (int i = 0; i < _penWidths.Length; i++)
            {
                int calcDist = Math.Abs(this._penWidth - _penWidths[i]);

                if (calcDist < dist)
                {
                    index = i;
                    dist = calcDist;
                }
            }

            if (index >= 0)
            {
                this._index = index;
            }
            else
            {
                // Reached only when every table entry is 100 or more away, for example a width of
                // 200, which is 172 from 28. That falls back to index 2, the image for width 3.
                this._index = 2;
            }
        }

        public void SetCurrentTool(InkTool tool)
        {
            this._currentInkTool = tool;

            int toolWidth = GetToolWidth(tool);

            bool penWidthSupported = tool != null && tool.SupportsProperty(InkTool.Property.PenWidth);

            // Fixed buttons only compare widths. The current-width button is unchecked when the
            // tool has no width, has a default width, or does not support PenWidth.
            if(!this._isCurrentWidthButton)
            {
                this.CheckOnMatch(tool);
            }
            else if(toolWidth == 0 || IsDefaultPenWidth(toolWidth, tool) || (penWidthSupported == false))
            {
                this.IsChecked = false;

                // It collapses only if the width it already holds is also a default width for the
                // new tool; otherwise it keeps showing its previous width.
                if (IsDefaultPenWidth(this._penWidth, tool))
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Visibility = Visibility.Visible;
                this.IsChecked = true;

                this.SetPenWidth(toolWidth);
            }
        }

        private int GetToolWidth(InkTool tool)
        {
            if (tool is PolylineInkTool toolPolyline)
            {
                return toolPolyline.PenWidth;
            }

            if (tool is CustomInkTool toolCustom)
            {
                // Any fractional part of a custom tool's width is dropped here, while Matches
                // compares the custom width without this cast.
                return (int)toolCustom.PenWidth;
            }

            // Tools of any other type count as having no width, which the current-width button
            // treats as unchecked.
            return 0;
        }

        private bool IsDefaultPenWidth(int penWidth,InkTool tool)
        {
            bool isFancyPen = false;

            if (tool is PolylineInkTool poly && poly.IsHighlighter)
            {
                isFancyPen = true;
            }
            else if (tool is CustomInkTool toolCustom && toolCustom.IsFancyPen)
            {
                isFancyPen = true;
            }

            // Some pen types have a small number of fixed pen width options.  For example,
            // highlighter (width 10,15, or 21) and fancy pen (width 6,10,15,or 21)
            if(isFancyPen)
            {
                // For example, 10 is a default width for a highlighter or fancy pen but not for a
                // writer pen, where only 1, 2, 3 and 6 count.
                if (penWidth == 6 || penWidth == 10 || penWidth == 15 || penWidth == 21)
                {
                    return true;
                }
            }
            else
            {
                // Writer pen
                if (penWidth == 1 || penWidth == 2 || penWidth == 3 || penWidth == 6)
                {
                    return true;
                }
            }

            return false;
        }

        private void UpdateComponentSizeInternal()
        {
            // Before UpdateComponentSize has run this does nothing, so a width set earlier shows
            // no image until sizing happens.
            if (this._dispUtils != null)
            {
                Double imageSize = (Double)this._dispUtils.GetResource(this._size, "LinePropsImageSize");

                this._rect.Width = imageSize;
                this._rect.Height = imageSize;

                string resourceName = String.Format("line_weight_{0}", this._index + 1);
                this._rect.Fill = (Brush)this.TryFindResource(resourceName);

                // Set button style
                this.Style = (Style)this._dispUtils.GetResource(this._size, "PenWidthButtonStyle");
                this.Margin = (Thickness)this._dispUtils.GetResource(this._size, "pensPanelWidthButtonMargin");
            }
        }

        #endregion Methods

        #region ISizingComponent Members

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // The work is done only on the first call or when the size changes; a new DisplayUtils
            // passed with the same size is ignored.
            if ((this._dispUtils == null) || (this._size != size))
            {
                this._dispUtils = dispUtils;
                this._size = size;

                this.UpdateComponentSizeInternal();
            }
        }

        #endregion

        #region IToolDisplayComponent Members

        public void CheckOnMatch(InkTool tool)
        {
            this.IsChecked = Matches(tool);
        }

        public bool Matches(InkTool tool)
        {
            // A null tool, or one that does not support PenWidth, never matches, so CheckOnMatch
            // unchecks the button.
            if ((tool != null) && tool.SupportsProperty(InkTool.Property.PenWidth))
            {
                if (tool is PolylineInkTool inkTool)
                {
                    return (this.PenWidth == inkTool.PenWidth);
                }
                else if(tool is CustomInkTool customTool && customTool.SupportsProperty(InkTool.Property.PenWidth))
                {
                    return (this.PenWidth == customTool.PenWidth);
                }
            }

            return false;
        }
        #endregion
    }
}
