/*
 * A toggle button in the pen panel that shows a pen-type image for one role: the fixed pen, the
 * fixed highlighter, or the "current" tool. ButtonType picks the tool whose image is shown.
 * SetCurrentTool sets the checked state and, for the Current role, which tool is displayed.
 * Nothing is drawn until UpdateComponentSize supplies display utilities and a size. After that,
 * each change of type, office flag or current tool redraws through UpdateComponentSizeInternal.
 * ToolXML returns the XML for the tool the button represents, and corporate installs hide the
 * Current button.
 */
using DraveZo;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.Model.ToolsetConfig;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    public class PenButton : BoardToggleButton, ISizingComponent, IToolDisplayComponent
    {

        public enum PenButtonType
        {
            Pen,
            Highlighter,
            Current,
            None
        }

        #region Private

        /// <summary>
        /// Null until the first UpdateComponentSize call, and UpdateComponentSizeInternal does
        /// nothing while it is null.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        /// <summary>
        /// The tool whose image is drawn; it is set by ButtonType and, for the Current role,
        /// replaced in UpdateCurrentPenButton.
        /// </summary>
        private InkTool _currentTool;
        private Rectangle _rcPenType;
        private PenButtonType _penButtonType = PenButtonType.None;
        private bool _isOfficePen;
        /// <summary>
        /// Set only for the Pen type, and read only by ToolXML.
        /// </summary>
        private bool _isCalligraphic;

        #endregion


        #region Constructor/Destructor

        public PenButton()
        {
            _rcPenType = new Rectangle { };
            this.Content = _rcPenType;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Write-only; it selects between the office and normal button styles on the next redraw.
        /// </summary>
        public bool IsOfficePen
        {
            set
            {
                _isOfficePen = value;
                UpdateComponentSizeInternal();
            }
        }
        /// <summary>
        /// Pen and Highlighter take the shared Pens tools, while Current and None clear the tool
        /// until SetCurrentTool supplies one.
        /// </summary>
        public PenButtonType ButtonType
        {
            get { return _penButtonType; }
            set
            {
                _penButtonType = value;
                if (_penButtonType == PenButtonType.Pen)
                {
                    _currentTool = Pens.PenTool;
                }
                else if (_penButtonType == PenButtonType.Highlighter)
                {
                    _currentTool = Pens.HighlighterTool;
                }
                else
                {
                    _currentTool = null;
                }
                UpdateComponentSizeInternal();
            }
        }

        public string ToolXML
        {
            get
            {
                if (_penButtonType == PenButtonType.Pen)
                {
                    // The Pen button's XML always comes from the default pen config, not from
                    // _currentTool; the calligraphic default applies only on corporate installs,
                    // so isCalligraphic true on a non-corporate install still passes false.
                    return PenToolConfig.CreateDefaultPenToolConfig(false).GetDefaultToolXMLForConfig(SettingsHelper.IsCorporateInstall() && _isCalligraphic);
                }
                else if (_currentTool != null)
                {
                    return _currentTool.ToXML();
                }
                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The Pen button is checked for a plain pen, or on corporate installs also for
        /// calligraphic ink. The Highlighter button is checked for a highlighter. The None type
        /// leaves the button unchanged.
        /// </summary>
        public void SetCurrentTool(InkTool tool)
        {
            PolylineInkTool pTool = tool as PolylineInkTool;
            switch (_penButtonType)
            {
                case PenButtonType.Pen:
                    if (SettingsHelper.IsCorporateInstall())
                    {
                        this.IsChecked = pTool != null && (pTool.IsPlainPen() || pTool.CalligraphicInk);
                    }
                    else
                    {
                        this.IsChecked = pTool != null && pTool.IsPlainPen();
                    }
                    break;
                case PenButtonType.Highlighter:
                    this.IsChecked = pTool != null && pTool.IsHighlighter;
                    break;
                case PenButtonType.Current:
                    if (SettingsHelper.IsCorporateInstall())
                    {
                        // The button stays collapsed here because UpdateCurrentPenButton returns
                        // at once on corporate installs and never makes it visible again.
                        Visibility = Visibility.Collapsed;
                    }
                    UpdateCurrentPenButton(tool);
                    break;
            }
        }

        private void UpdateCurrentPenButton(InkTool tool)
        {
            if (SettingsHelper.IsCorporateInstall())
            {
                return;
            }
            PolylineInkTool pTool = tool as PolylineInkTool;
            if (pTool != null)
            {
                // Plain pens and highlighters have their own buttons
                if (pTool.IsPlainPen() || pTool.IsHighlighter || SettingsHelper.IsCorporateInstall())
                {
                    this.IsChecked = false;
                    return;
                }
            }
            // The button is checked only when the tool's class matches one of the toolset's pen
            // types; without a match, IsChecked is false and the previously displayed tool is
            // kept.
            NotebookToolSet toolset = NotebookToolSet.GetCurrentNBToolSet();
            IsChecked = false;
            foreach (InkTool toolInSet in toolset.GetPenTypes())
            {
                if (toolInSet != null && toolInSet.MatchesClass(tool))
                {
                    _currentTool = tool;
                    this.IsChecked = true;
                    break;
                }
            }
            // This makes the button visible even if it was hidden earlier, but the redraw below
            // hides it again when no brush is found.
            Visibility = Visibility.Visible;
            UpdateComponentSizeInternal();
        }

        /// <summary>
        /// Calls are ignored unless the button has the Pen type.
        /// </summary>
        internal void SetCalligraphicDefault(bool isCalligraphic)
        {
            if (_penButtonType == PenButtonType.Pen)
            {
                _isCalligraphic = isCalligraphic;
            }
        }

        #endregion

        private void UpdateComponentSizeInternal()
        {
            if (_dispUtils != null)
            {
                double imageSize = (double)_dispUtils.GetResource(_size, "penTypeImageSize");
                _rcPenType.Width = imageSize;
                _rcPenType.Height = imageSize;
                if (_currentTool != null)
                {
                    // The brush key is derived from the tool's own resource key, and
                    // TryFindResource yields null when it is missing, which leads to the hiding
                    // below.
                    _rcPenType.Fill = (Brush)TryFindResource(CurrentPenDisplay.GetResourceKeyForPenType(_currentTool.GetResourceKey(), false, true));
                }
                else
                {
                    _rcPenType.Fill = null;
                }

                // If the brush is null, and we're not corporate, then hide the pen.
                // This happens when a legacy pen type is no longer supported. 
                if (_rcPenType.Fill == null && !(SettingsHelper.IsCorporateInstall()))
                {
                    // Only UpdateCurrentPenButton sets the button back to Visible; this method
                    // never does.
                    this.Visibility = Visibility.Hidden;
                }
                // Office pens get a different style and keep whatever margin they already have.
                if (!_isOfficePen)
                {
                    this.Style = (Style)_dispUtils.GetResource(_size, "PenTypeButtonStyle");
                    this.Margin = (Thickness)_dispUtils.GetResource(_size, "pensPanelPenButtonMargin");
                }
                else
                {
                    this.Style = (Style)_dispUtils.GetResource(_size, "OfficePenTypeButtonStyle");
                }
                
            }
        }

        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Work is redone only on the first call or when the size changes, so a later call with
            // the same size but different display utilities is ignored.
            if (_dispUtils == null || size != _size)
            {
                _dispUtils = dispUtils;
                _size = size;
                UpdateComponentSizeInternal();
            }
        }

        #endregion

    }
}
