/*
 * Implements the creative-pen picker panel of the ink toolbar, together with an HSL colour model
 * and a hexagon shape. CreativePenPickerCtrl fills its grid `g` with CreativePenColorButton
 * swatches. Standard pens come from CreativePens.CREATIVE_PENS, and custom pens come from the
 * CustomCreativePensManager singleton, which raises CustomCreativePensUpdated whenever its list
 * changes. The panel rebuilds the custom buttons on that event. Image files added through the add
 * button become new custom pens. Clicking a swatch raises CreativeButtonClicked, and the handler
 * reads ShouldCloseAfterSelect and ShouldForgetPreviousSelection for that click. A touch-and-hold
 * opens a context menu whose Delete action removes the pen from the manager.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.Generic;

using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    #region HSLColor Model

    /// <summary>
    /// Hue, saturation and lightness of a colour: H in degrees, from 0 up to but not including 360,
    /// and S and L as fractions from 0 to 1.
    /// </summary>
    public class HSLColor
    {
        public double H { get; set; }

        public double S { get; set; }

        public double L { get; set; }

        /// <summary>
        /// Converts 8-bit RGB to HSL using the max/min chroma method. For example, pure red
        /// (255,0,0) gives M=1, m=0 and C=1. Then L=0.5, S=1/(1-|1-1|)=1 and H=60*((0+6)%6)=0. Pure
        /// blue (0,0,255) takes the last branch: H=60*(0+4)=240.
        /// </summary>
        public static HSLColor FromColor(Color c)
        {
            double r = c.R / 255.0;
            double g = c.G / 255.0;
            double b = c.B / 255.0;

            double M = Math.Max(r, Math.Max(g, b));
            double m = Math.Min(r, Math.Min(g, b));
            double C = M - m;
            double hp = 0.0;
            double s = 0.0;
            // Lightness is the midpoint of the largest and smallest channel, so a black-to-white
            // gray ramp maps straight onto L.
            double l = ((M + m) / 2.0);

            // With zero chroma the colour is a gray. H and S then stay 0, which also avoids
            // dividing by C.
            if (C != 0.0)
            {
                // Saturation is chroma relative to the widest chroma possible at this lightness.
                // The divisor is only 0 when L is 0 or 1, and that can only happen when C is
                // already 0.
                s = (C / (1 - Math.Abs((2 * l) - 1)));

                if (M == r)
                {
                    // C# % keeps the sign of the dividend, so 6 is added first to keep the hue
                    // between 300 and 360 when blue exceeds green.
                    hp = 60.0 * ((((g - b) / C) + 6) % 6);
                }
                else if (M == g)
                {
                    hp = 60.0 * (((b - r) / C) + 2);
                }
                else
                {
                    hp = 60.0 * (((r - g) / C) + 4);
                }
            }

            return new HSLColor { H = hp, S = s, L = l };
        }

        /// <summary>
        /// Inverse of FromColor: picks the 60-degree sextant of H and adds chroma C and the
        /// intermediate X to the matching channels. For example, H=240, S=1, L=0.5 gives C=1 and
        /// X=1*(1-|(4%2)-1|)=0, with m=0. The 240–300 branch then yields (0,0,255).
        /// </summary>
        public Color ToColor()
        {
            double C = (1 - Math.Abs((2 * L) - 1)) * S;
            // X is the second-largest channel before offset. It rises and falls linearly within
            // each 120-degree span of hue.
            double X = C * (1 - Math.Abs(((H / 60.0) % 2) - 1));
            // m lifts all three channels so that their average matches the lightness.
            double m = L - (C / 2.0);
            double r = m, g = m, b = m;

            // Only H within [0, 360) selects a branch. Any other value leaves r, g and b at m,
            // which is a gray of the given lightness.
            if (0 <= H && H < 60)
            {
                r += C;
                g += X;
            }
            else if (60 <= H && H < 120)
            {
                r += X;
                g += C;
            }
            else if (120 <= H && H < 180)
            {
                g += C;
                b += X;
            }
            else if (180 <= H && H < 240)
            {
                g += X;
                b += C;
            }
            else if (240 <= H && H < 300)
            {
                r += X;
                b += C;
            }
            else if (300 <= H && H < 360)
            {
                r += C;
                b += X;
            }

            // The byte casts truncate rather than round, so a channel of 0.999 becomes 254 instead
            // of 255.
            return Color.FromRgb((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        public override string ToString()
        {
            return String.Format("H: {0}, S: {1}, L: {2}", H, S, L);
        }
    }

    #endregion

    #region CreativePenColorButton

    /// <summary>
    /// A round colour swatch showing a creative pen. It can hold a permanent tool (_configTool) and
    /// a temporary one (_tempConfigTool). The fill and the visibility depend on which of these is
    /// set and on whether UpdateComponentSize has already supplied sizing resources.
    /// </summary>
    public class CreativePenColorButton : ColorButton
    {
        /// <summary>
        /// Position of the pen in the custom creative pen list. It is -1 unless set by the picker,
        /// which passes it back to the manager when the pen is deleted.
        /// </summary>
        private int _index = -1;
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        private DraveZo.DisplayUtils _dispUtils;
        private DraveZo.ToolbarSize _size;
        private double _imageSize;

        /// <summary>
        /// The permanent tool is the pen the button stands for. The temporary tool is a pen shown
        /// only while it is the current non-standard creative pen.
        /// </summary>
        private DraveZo.CustomInkTool _configTool = null;
        private DraveZo.CustomInkTool _tempConfigTool = null;

        /// <summary>
        /// Merges the pen panel image resources into the button. It then makes a Rectangle the
        /// content, and that Rectangle is later filled with the pen's brush and clipped to a
        /// circle.
        /// </summary>
        public CreativePenColorButton()
        {
            ResourceDictionary dict = DraveZo.XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/pens_panel_images.xaml");
            if (dict != null) this.Resources.MergedDictionaries.Add(dict);

            _rectPattern = new Rectangle();
            _rectPattern.Width = _imageSize;
            _rectPattern.Height = _imageSize;
            this.Content = _rectPattern;
        }

        /// <summary>
        /// Returns the default creative pen at the given index, or null when the index falls
        /// outside DEFAULT_CREATIVE_PENS.
        /// </summary>
        public static CustomInkTool GetDefaultCreativePenAtIndex(int index)
        {
            if ( index >= 0 && index < CreativePens.DEFAULT_CREATIVE_PENS.Length )
            {
                return CreativePens.DEFAULT_CREATIVE_PENS[index];
            }

            return null;
        }


        /// <summary>
        /// Returns the pen's brush only for tools flagged IsCreativePen. Any other tool, or null,
        /// gives a null brush.
        /// </summary>
        private Brush GetBrushForConfig(DraveZo.CustomInkTool tool, DraveZo.DisplayUtils dispUtils, DraveZo.ToolbarSize size)
        {
            if (tool != null && tool.IsCreativePen)
            {
                return tool.GetBrushForCreativePen();
            }

            return null;
        }

        /// <summary>
        /// Assigns a tool to the button. isTemp chooses between the temporary slot and the
        /// permanent one.
        /// </summary>
        public void SetConfigForButton(DraveZo.CustomInkTool tool, bool isTemp)
        {
            // A null tool hides the button. It clears only the temporary slot, so a permanent tool
            // survives and can still be restored by ResetConfigForButton.
            if (tool == null)
            {
                Hide();

                if ( isTemp )
                {
                    _tempConfigTool = null;
                }

                return;
            }

            if ( isTemp )
            {
                _tempConfigTool = tool;

                // The brush can only be built after UpdateComponentSize has run. Until then a
                // temporary pen stays hidden, and it is also hidden when the tool yields no brush.
                if (_dispUtils != null)
                {
                    _rectPattern.Fill = this.GetBrushForConfig(tool, _dispUtils, _size);

                    if ( _rectPattern.Fill != null )
                    {
                        Show();
                        return;
                    }
                }

                Hide();
            }
            else
            {
                // permanent color change
                _configTool = tool;

                // A permanent assignment updates the fill but does not change visibility. Callers
                // rely on Show or UpdateComponentSize for that.
                if (_dispUtils != null)
                {
                    _rectPattern.Fill = this.GetBrushForConfig(tool, _dispUtils, _size);
                }
            }
        }

        /// <summary>
        /// Reapplies whichever tool is stored, with the temporary tool taking priority over the
        /// permanent one.
        /// </summary>
        public void ResetConfigForButton()
        {
            if ( _tempConfigTool != null )
            {
                this.SetConfigForButton(_tempConfigTool, true);
            }
            else if ( _configTool != null )
            {
                this.SetConfigForButton(_configTool, false);
            }
        }

        /// <summary>
        /// Serialises the permanent tool, or else the temporary tool. It returns an empty string
        /// when neither is set.
        /// </summary>
        public string ToolXML
        {
            get 
            {
                if ( _configTool != null )
                {
                    return _configTool.ToXML();
                }
                else if ( _tempConfigTool != null )
                {
                    return _tempConfigTool.ToXML();
                }
                return "";
            }
        }

        /// <summary>
        /// An empty button is either collapsed or hidden depending on
        /// SettingsHelper.IsCorporateInstall(). Collapsed gives up its grid space, while Hidden
        /// keeps the slot reserved.
        /// </summary>
        public override void Show()
        {
            if ( _configTool == null && _tempConfigTool == null )
            {
                this.Visibility = SettingsHelper.IsCorporateInstall() ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Hidden;
                return;
            }

            this.Visibility = System.Windows.Visibility.Visible;
        }

        public override void Hide()
        {
            // Only a button without a permanent tool uses the collapsed/hidden choice. A button
            // with a permanent tool is always set to Hidden.
            if (_configTool == null)
            {
                this.Visibility = SettingsHelper.IsCorporateInstall() ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Hidden;
                return;
            }

            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Applies size-dependent style, margin and swatch size from the DisplayUtils resources.
        /// </summary>
        public override void UpdateComponentSize(DraveZo.DisplayUtils dispUtils, DraveZo.ToolbarSize size)
        {
            // The work is skipped unless this is the first sizing call, the toolbar size changed,
            // or the swatch still has no fill. The last case lets a later call fill a swatch whose
            // brush was not available before.
            if (_dispUtils == null || _size != size || (_rectPattern != null && _rectPattern.Fill == null))
            {
                _dispUtils = dispUtils;
                _size = size;
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                double rectSize = (double)dispUtils.GetResource(size, "pensColorButtonSize");
                this.Style = (Style)dispUtils.GetResource(size, "PenColorButtonStyle");
                // Recent (custom) pen buttons use the creative picker margin, and all others use
                // the pens panel margin.
                this.Margin = _isRecentPen ? (Thickness)dispUtils.GetResource(size, "creativePickerButtonMargin") : (Thickness)dispUtils.GetResource(size, "pensPanelColorButtonMargin");


                if ( _rectPattern != null )
                {
                    _rectPattern.Width = rectSize;
                    _rectPattern.Height = rectSize;

                    if (_configTool != null)
                    {
                        _rectPattern.Fill = this.GetBrushForConfig(_configTool, dispUtils, size);
                    }
                    else if (_tempConfigTool != null)
                    {
                        _rectPattern.Fill = this.GetBrushForConfig(_tempConfigTool, dispUtils, size);
                    }

                    // Clipping the square to an ellipse of the same size makes the swatch round.
                    _rectPattern.Clip = new EllipseGeometry(new Rect(0, 0, rectSize, rectSize));
                }
            }
        }

        /// <summary>
        /// Buttons with a permanent tool, or buttons not yet sized, only update their checked
        /// state. For the remaining buttons, a custom fancy pen that is neither a paintbrush nor a
        /// crayon is shown in the temporary slot and checked, unless it matches one of the
        /// DEFAULT_CREATIVE_PENS. In every other case the button is unchecked.
        /// </summary>
        public override void SetCurrentTool(DraveZo.InkTool tool)
        {
            // Permanent color buttons don't change out, only clear selection
            if ( _configTool != null || _dispUtils == null )
            {
                // check permanent buttons
                CheckOnCreativeMatch(tool);
                return;
            }
            // Otherwise, temp buttons, will have color changes.

            DraveZo.CustomInkTool customTool = tool as DraveZo.CustomInkTool;
            bool bIsStandard = false;

            if ( customTool != null && customTool.IsFancyPen && !customTool.IsPaintbrush && !customTool.IsCrayon )
            {
                foreach ( DraveZo.CustomInkTool standardTool in DraveZo.CreativePens.DEFAULT_CREATIVE_PENS )
                {
                    if ( standardTool.MatchesCreative(customTool) )
                    {
                        bIsStandard = true;
                        break;
                    }
                }

                if (!bIsStandard )
                {
                    this.SetConfigForButton(customTool, true);
                    this.IsChecked = true;
                    return;
                }
            }

            this.IsChecked = false;
        }

        /// <summary>
        /// Checked only when the permanent tool matches the given tool through MatchesCreative.
        /// Buttons holding just a temporary tool are always unchecked here.
        /// </summary>
        public void CheckOnCreativeMatch(DraveZo.InkTool tool)
        {
            if ( _configTool != null )
            {
                this.IsChecked = _configTool.MatchesCreative(tool);
                return;
            }

            this.IsChecked = false;
        }
    }

    #endregion

    #region CreativePenPickerCtrl

    public partial class CreativePenPickerCtrl : UserControl, IPopoutPanel, DraveZo.ISizingComponent
    {
        /// <summary>
        /// Raised with the clicked CreativePenColorButton as sender. Before raising it,
        /// ClickCreativePenButton sets the flags that ShouldCloseAfterSelect and
        /// ShouldForgetPreviousSelection report, so handlers can read them during the call.
        /// </summary>
        public event RoutedEventHandler CreativeButtonClicked;


        /// <summary>
        /// Custom pens fill a block of the grid starting at row 5, column 1. The block is 4 rows of
        /// 5 columns, which is exactly the 20-pen limit.
        /// </summary>
        private const int CustomCreativePensStartRow = 5;
        private const int CustomCreativePensStartColumn = 1;
        private const int MaxCustomCreativePensRows = 4;
        private const int MaxCreativePensColumns = 5;
        private const int MaxCustomCreativePens = 20;

        private DraveZo.DisplayUtils _dispUtils;
        private DraveZo.ToolbarSize _size;

        /// <summary>
        /// Shared singleton holding the persisted custom pens. The constructor subscribes to its
        /// update event.
        /// </summary>
        private InkToolbars.Model.CreativePens.CustomCreativePensManager _ccpm = null;

        /// <summary>
        /// Buttons created for custom pens. They are kept so they can be removed from `g` before
        /// each rebuild.
        /// </summary>
        private List<CreativePenColorButton> _customPenButtons = new List<CreativePenColorButton>();
        private Microsoft.Win32.OpenFileDialog _fileDialog = null;
        private object _loadingLockObject = new object();
        /// <summary>
        /// True while files picked in the add dialog are being turned into pens. It keeps the add
        /// button disabled during that work.
        /// </summary>
        private bool _loadingPens = false;

        private DraveZo.CustomInkTool _currentInkTool = null;
        /// <summary>
        /// Values reported through ShouldCloseAfterSelect and ShouldForgetPreviousSelection for the
        /// most recent click.
        /// </summary>
        private bool _shouldCloseFromSelect = true;
        private bool _shouldForgetLastSelection = false;

        private InkToolbars.View.InkToolbar.Components.StampContextMenuWindow _contextWindow = null;

        private RalsaTra.IOverlayHelper _helper;

        public void SetHelper ( RalsaTra.IOverlayHelper helper )
        {
            _helper = helper;
        }

        /// <summary>
        /// Subscribes before building the initial custom pen buttons. During construction no
        /// CreativeButtonClicked handler exists yet, so any automatic selection made here raises
        /// nothing.
        /// </summary>
        public CreativePenPickerCtrl()
        {
            _ccpm = Model.CreativePens.CustomCreativePensManager.GetInstance();
            _ccpm.CustomCreativePensUpdated += new EventHandler(_ccpm_CustomCreativePensUpdated);

            InitializeComponent();

            // add custom pens from settings
            UpdateCustomCreativePens(false);
        }

        /// <summary>
        /// Remembers the current tool so that rebuilt custom buttons can re-check against it. It
        /// also re-checks every swatch in the grid now.
        /// </summary>
        public void SetCurrentTool(DraveZo.InkTool tool)
        {
            _currentInkTool = tool as DraveZo.CustomInkTool;

            foreach (UIElement child in this.g.Children)
            {
                CreativePenColorButton btn = child as CreativePenColorButton;

                if (btn != null)
                {
                    btn.CheckOnCreativeMatch(tool);
                }
            }
        }

        /// <summary>
        /// The panel always attaches to the right, and assignments are ignored.
        /// </summary>
        public AttachmentPointDirection AttachmentPointDirection
        {
            get
            {
                return AttachmentPointDirection.Right;
            }
            set
            {
                // not allowing override
            }
        }

        /// <summary>
        /// The vertical centre of the first standard swatch btnC0, in this control's coordinates.
        /// Before the control is loaded it returns a fixed 30.
        /// </summary>
        public double AttachmentPointOffset
        {
            get
            {
                if (this.IsLoaded && btnC0 != null)
                {
                    // compute offset from first stamp
                    Point pt = new Point(btnC0.ActualWidth / 2.0, btnC0.ActualHeight / 2.0);
                    pt = btnC0.TranslatePoint(pt, this);

                    return pt.Y;
                }

                return 30.0;
            }
            set
            {
                // we won't let the consumer override us
            }
        }

        public bool ShouldCloseAfterSelect
        {
            get 
            {
                return _shouldCloseFromSelect;
            }
        }

        public bool ShouldForgetPreviousSelection
        {
            get
            {
                return _shouldForgetLastSelection;
            }
        }

        public void Showing()
        {
            // nothing now
        }

        /// <summary>
        /// Applies sizing resources to the spacers, titles and every swatch. It then assigns the
        /// standard pens to their buttons and updates the custom title count and the add button
        /// state. Without DisplayUtils nothing is done.
        /// </summary>
        private void UpdateComponentSizeInternal()
        {
            if (_dispUtils == null)
            {
                return;
            }

            double pensPanelMargin = (double)_dispUtils.GetResource(_size, "pensPanelMarginSize");

            spacerLeft.Width = new GridLength(pensPanelMargin);
            spacerRight.Width = spacerLeft.Width;

            spacerTop.Height = new GridLength(pensPanelMargin * 2.0);
            spacerBottom.Height = spacerLeft.Width;

            tbStandardTitle.Style = (Style)_dispUtils.GetResource(_size, "PenTypeSelectionTitleStyle");
            tbCustomTitle.Style = tbStandardTitle.Style;

            tbStandardTitle.Text = DraveZo.StringConstants.STR_STANDARD_CREATIVEPENS;
            // The count is capped at 20. With 3 stored pens the title reads "<my pens>  [3 / 20]",
            // and with none the title is collapsed.
            int customPenCount = Math.Min(_ccpm.GetCustomCreativePens().Count(), MaxCustomCreativePens);
            tbCustomTitle.Text = String.Format("{0}  [{1} / {2}]",
                DraveZo.StringConstants.STR_MY_CREATIVEPENS,
                customPenCount,
                MaxCustomCreativePens);

            tbCustomTitle.Visibility = (customPenCount > 0) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            // colors have a margin built into the button look, our Width/Height does not reflect outer margins.
            double colorBtnOuterSize = (double)_dispUtils.GetResource(_size, "pensColorButtonSize") + 4.0;
            // The titles may span five swatches plus four gaps. For example, a button size of 32
            // with a margin of 4 gives an outer size of 36, so 36*5 + 4*4 = 196.
            double colorBtnMargin = ((Thickness)_dispUtils.GetResource(_size, "pensPanelColorButtonMargin")).Left;
            // Note: Height isn't set anymore, it is 100% of the cell it is in.
            tbCustomTitle.MaxWidth = colorBtnOuterSize * MaxCreativePensColumns + colorBtnMargin * (MaxCreativePensColumns - 1); // 5 columns
            tbStandardTitle.MaxWidth = tbCustomTitle.MaxWidth;

            foreach (UIElement child in this.g.Children)
            {
                CreativePenColorButton btn = child as CreativePenColorButton;

                if (btn != null)
                {
                    btn.UpdateComponentSize(_dispUtils, _size);
                }
            }

            int count = 0;
            // Standard buttons are declared in XAML and come before the custom buttons appended
            // later, so the CREATIVE_PENS entries are assigned in order to the first swatches in
            // child order.
            List<CreativePenColorButton> standardCreatives = new List<CreativePenColorButton>(this.g.Children.OfType<CreativePenColorButton>());
            foreach (DraveZo.CustomInkTool tool in CreativePens.CREATIVE_PENS)
            {
                standardCreatives[count++].SetConfigForButton(tool, false);
            }

            // Custom buttons have only permanent tools. Show therefore makes them visible, even
            // when the brush was not yet available when they were created.
            foreach (CreativePenColorButton custom in _customPenButtons)
            {
                custom.Show();
            }

            // Adding is allowed only below 20 pens and while no file import is running.
            addButton.IsEnabled = customPenCount < MaxCustomCreativePens && !_loadingPens;
            addButton.UpdateComponentSize(_dispUtils, _size);
        }

        #region ISizingComponent Members

        /// <summary>
        /// Recomputes layout only on the first call or when the toolbar size changes.
        /// </summary>
        public void UpdateComponentSize(DraveZo.DisplayUtils dispUtils, DraveZo.ToolbarSize size)
        {
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;
                UpdateComponentSizeInternal();
            }
        }

        #endregion

        private void creative_color_Click(object sender, RoutedEventArgs e)
        {
            ClickCreativePenButton(sender as CreativePenColorButton);
        }

        /// <summary>
        /// Does nothing for a null button or when nobody listens. Automatic selections pass
        /// bCloseAfter false, so the panel stays open.
        /// </summary>
        private void ClickCreativePenButton(CreativePenColorButton btn, bool bCloseAfter = true, bool bForgetLastSelection = false)
        {
            if ( btn != null && CreativeButtonClicked != null )
            {
                _shouldCloseFromSelect = bCloseAfter;
                _shouldForgetLastSelection = bForgetLastSelection;
                CreativeButtonClicked(btn, null);
            }
        }

        /// <summary>
        /// Handles clicks on the board grid. A hit on the add button, or on anything inside it,
        /// opens a multi-select image file dialog and imports each chosen file as a custom pen.
        /// Every other click, including any click while the add button is disabled, closes the
        /// context menu.
        /// </summary>
        private async void BoardGrid_Click(object sender, EventArgs e)
        {
            View.BoardAwareControls.BoardGridClickEventArgs args = e as View.BoardAwareControls.BoardGridClickEventArgs;

            if (args != null && addButton.IsEnabled)
            {
                IInputElement hit = g.InputHitTest(args.Location);

                if ( (hit != null && hit is InkToolbars.View.InkToolbar.Components.AddButton) ||
                     XAMLHelpers.FindParent<InkToolbars.View.InkToolbar.Components.AddButton>(hit as DependencyObject) != null )
                {
                    // Flag and button are both cleared before the dialog opens, so a second click
                    // cannot start another import while the first is still running.
                    _loadingPens = true;

                    addButton.IsEnabled = false;

                    _fileDialog = new Microsoft.Win32.OpenFileDialog();
                    _fileDialog.Filter = "All Image Files|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff";
                    _fileDialog.Multiselect = true;

                    bool? result = _fileDialog.ShowDialog(Window.GetWindow(this));

                    if (result == true)
                    {
                        // add files on separate thread.
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            // Each file is handed back to the UI thread through MainThreadInvoker,
                            // because creating buttons and touching the manager happen on UI
                            // objects.
                            foreach (string s in _fileDialog.FileNames)
                            {
                                MainThreadInvoker.Invoke(new Action<string>(AddCustomCreativePen), s);
                            }
                        });
                    }

                    // After the await the code resumes on the UI thread, which makes it safe to
                    // clear the dialog and recompute the add button from the current pen count.
                    _fileDialog = null;

                    _loadingPens = false;
                    addButton.IsEnabled = _ccpm.GetCustomCreativePens().Count() < MaxCustomCreativePens;
                }
            }
            else // button clicked outside of pen button, we need to close the finger menu
            {
                // close any context menus
                CloseContextMenu();
            }
        }

        /// <summary>
        /// Builds a tool from an image file and stores it. Files that yield no tool are ignored.
        /// </summary>
        private void AddCustomCreativePen(string filename)
        {
            DraveZo.CustomInkTool tool = DraveZo.CustomInkTool.CreateFromFilePath(filename);

            if (tool != null && _ccpm != null)
            {
                // This temporary button is never placed in the grid. It only carries the new tool
                // as the sender of CreativeButtonClicked.
                CreativePenColorButton testButton = new CreativePenColorButton(); // to show the button right before we add it
                testButton.SetConfigForButton(tool, false);

                // AddCreativePen returning false means the store did not change, so no update
                // event will follow. The checked custom button is clicked again so that listeners
                // still receive a selection.
                if (!_ccpm.AddCreativePen(tool))
                {
                    // there were no changes to the persistency layer, we need to ask the model to notify us manually and reselect what's currently there.
                    foreach (CreativePenColorButton child in _customPenButtons)
                    {
                        if (child.IsChecked == true)
                        {
                            ClickCreativePenButton(child,false,false);
                            break;
                        }
                    }
                }
                else // if the selected pen changed, the custom pens updated event will fire, and that earlier code will take care of it, they will all unselect, this will cause temp pen to show
                {
                    ClickCreativePenButton(testButton,false,false);
                }
            }
        }

        /// <summary>
        /// The manager may raise this off the UI thread, so the rebuild is queued on this control's
        /// dispatcher.
        /// </summary>
        private void _ccpm_CustomCreativePensUpdated(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action<bool>(UpdateCustomCreativePens), true);
        }

        /// <summary>
        /// Removes all custom buttons and recreates one for each stored pen, placed row by row in
        /// the custom block, then recomputes layout. It selects the last custom pen when the count
        /// did not grow and no new button matches the current tool, as happens after a deletion.
        /// </summary>
        private void UpdateCustomCreativePens(bool clickSelected)
        {
            int oldCount = _customPenButtons.Count;
            CreativePenColorButton matchedSelection = null;

            // Rebuilds run under _loadingLockObject, so two rebuilds cannot interleave their
            // changes to `g` and _customPenButtons.
            lock (_loadingLockObject)
            {
                foreach (CreativePenColorButton child in _customPenButtons)
                {
                    g.Children.Remove(child);
                }

                _customPenButtons.Clear();

                int row = CustomCreativePensStartRow;
                int col = CustomCreativePensStartColumn;

                int index = 0;

                foreach (DraveZo.CustomInkTool tool in _ccpm.GetCustomCreativePens())
                {
                    // Wraps after five columns. For example, pens 0–4 go to row 5, columns 1–5.
                    // Pen 5 then sees col 6, 6-1=5, and moves to row 6, column 1.
                    if (col - CustomCreativePensStartColumn >= MaxCreativePensColumns)
                    {
                        row++;
                        col = CustomCreativePensStartColumn;
                    }

                    // Pens beyond row 8 get no button. The index check below also stops the loop
                    // at 20 buttons.
                    if (row - CustomCreativePensStartRow < MaxCustomCreativePensRows)
                    {
                        CreativePenColorButton btnColor = new CreativePenColorButton();
                        btnColor.Index = index;
                        btnColor.IsRecentPen = true;
                        btnColor.SetConfigForButton(tool, false);
                        btnColor.Click += new RoutedEventHandler(creative_color_Click);
                        btnColor.TouchAndHold += new View.BoardAwareControls.TouchAndHoldEventHandler(btn_TouchAndHold);

                        Grid.SetRow(btnColor, row);
                        Grid.SetColumn(btnColor, col);

                        g.Children.Add(btnColor);

                        _customPenButtons.Add(btnColor);

                        // Tracks which rebuilt button matches the current tool, so that an
                        // existing selection is not overridden afterwards.
                        btnColor.CheckOnCreativeMatch(_currentInkTool);

                        if ( btnColor.IsChecked == true )
                        {
                            matchedSelection = btnColor;
                        }

                        col++;
                        index++;

                        if (index >= MaxCustomCreativePens)
                        {
                            break;
                        }
                    }
                }

                UpdateComponentSizeInternal();
            }

            if ( oldCount >= _customPenButtons.Count && matchedSelection == null )
            {
                // auto select last custom pen
                SelectLastCustomCreativePen();
            }
        }

        /// <summary>
        /// Selects the most recent custom pen, or the happy-face standard pen when there are no
        /// custom pens; the fallback sets the forget-previous-selection flag. The first swatch in
        /// the grid matching that tool is clicked without closing the panel. If none matches,
        /// nothing is raised.
        /// </summary>
        private void SelectLastCustomCreativePen()
        {
            CustomInkTool lastTool = _ccpm.GetLastCustomCreativePen();

            bool bForgetLastSelection = false;


            if ( lastTool == null )
            {
                lastTool = CreativePens.CREATIVE_HAPPY_FACE;
                bForgetLastSelection = true;
            }

            foreach (CreativePenColorButton child in this.g.Children.OfType<CreativePenColorButton>())
            {
                child.CheckOnCreativeMatch(lastTool);

                if (child.IsChecked == true)
                {
                    ClickCreativePenButton(child,false, bForgetLastSelection);
                    break;
                }
            }

        }

        /// <summary>
        /// The context menu is shown through a queued call rather than inside the touch-and-hold
        /// event.
        /// </summary>
        private void btn_TouchAndHold(object sender, View.BoardAwareControls.TouchAndHoldEventArgs e)
        {
            CreativePenColorButton btnColor = sender as CreativePenColorButton;

            if (btnColor != null)
            {
                MainThreadInvoker.BeginInvoke(new Action<CreativePenColorButton>(ShowContextMenu), btnColor);
            }
        }

        /// <summary>
        /// Opens the delete menu over the pressed swatch. This happens only when the swatch is
        /// still attached to a presentation source.
        /// </summary>
        private void ShowContextMenu(CreativePenColorButton target)
        {
            Point pt = new Point(0, 0);
            // we only need to show context menu if we are currently attached
            if (PresentationSource.FromDependencyObject(target) == null)
            {
                return;
            }
            // Forces layout first, so that TranslatePoint uses up-to-date positions.
            this.UpdateLayout();

            Window wTarget = Window.GetWindow(this);

            pt = target.TranslatePoint(pt, wTarget);

            // Adding the window's Left and Top turns window coordinates into the screen-level
            // coordinates the menu window uses.
            pt.Offset(wTarget.Left, wTarget.Top);

            // Only one menu exists at a time, so a previous one is closed first.
            if (_contextWindow != null)
            {
                _contextWindow.Close();
            }

            _contextWindow = new View.InkToolbar.Components.StampContextMenuWindow(_helper,new Rect(pt, new Size(target.ActualWidth, target.ActualHeight * .9)));
            _contextWindow.Button = target;
            _contextWindow.Owner = wTarget;
            _contextWindow.Closed += new EventHandler(_contextWindow_Closed);

            _contextWindow.UpdateComponentSize(_dispUtils, _size);

            _contextWindow.Show();
        }

        /// <summary>
        /// Acts only when the menu closed with the Delete action. It removes the pen by its Index,
        /// and the manager's update event then triggers a rebuild. If the deleted pen was checked,
        /// the last remaining custom pen is selected instead.
        /// </summary>
        private void _contextWindow_Closed(object sender, EventArgs e)
        {
            if (_contextWindow != null && _contextWindow.Action == View.InkToolbar.Components.StampContextMenuWindow.StampContextAction.Delete)
            {
                CreativePenColorButton btn = _contextWindow.Button as CreativePenColorButton;
                if (btn != null)
                {
                    // remove from persistency
                    bool? wasSelected = btn.IsChecked;
                    _ccpm.RemoveCreativePen(btn.Index);

                    // select last thing in our creative pens list..
                    if (wasSelected == true)
                    {
                        SelectLastCustomCreativePen();
                    }
                }
                _contextWindow = null;
            }
        }

        /// <summary>
        /// Closes the open menu on the UI thread, blocking the caller until the close has run when
        /// called from another thread.
        /// </summary>
        private void CloseContextMenu()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (this._contextWindow != null)
                {
                    this._contextWindow.Close();
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(CloseContextMenu));
            }
        }

        #region IPopoutPanel Members


        /// <summary>
        /// When the panel hides while the file dialog is open, an Escape key press is sent to
        /// dismiss the dialog.
        /// </summary>
        public void PanelHiding()
        {
            CloseContextMenu();
            if (_fileDialog != null)
            {
                DraveZo.SendInputUtils.DoSendEscape();
            }
        }

        /// <summary>
        /// Any touch reported by the consumer closes the context menu.
        /// </summary>
        public void AddingAsChild(View.BoardAwareControls.ToolbarConsumer consumer)
        {
            consumer.MonitorContactDown += new MonitorTouchEventHandler(consumer_MonitorContactDown);
        }

        public void RemovingAsChild(View.BoardAwareControls.ToolbarConsumer consumer)
        {
            // Removing works with a new delegate instance because delegates with the same target
            // and method compare equal.
            consumer.MonitorContactDown -= new MonitorTouchEventHandler(consumer_MonitorContactDown);
            CloseContextMenu();
        }

        private void consumer_MonitorContactDown(Window w, int contactId, Point pt, Size size)
        {
            CloseContextMenu();
        }

        #endregion
    }

    #endregion

    #region HexagonShape

    /// <summary>
    /// Regular hexagon drawn inside a Length by Length box. Orientation chooses whether the first
    /// vertex lies on the horizontal axis or the vertical one.
    /// </summary>
    public class Hexagon : Shape
    {
        /// <summary>
        /// The change callbacks of these properties forward to empty virtual hooks that subclasses
        /// may override.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked", typeof(bool), typeof(Hexagon),
                  new UIPropertyMetadata(false, new PropertyChangedCallback(Hexagon.OnIsCheckedPropertyChanged)));

        private static void OnIsCheckedPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            (obj as Hexagon).OnIsCheckedChanged(args);
        }

        protected virtual void OnIsCheckedChanged(DependencyPropertyChangedEventArgs args)
        {
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }


        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation", typeof(Orientation), typeof(Hexagon),
                  new UIPropertyMetadata(Orientation.Vertical, new PropertyChangedCallback((Hexagon.OnOrientationPropertyChanged))));

        private static void OnOrientationPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            (obj as Hexagon).OnOrientationChanged(args);
        }

        protected virtual void OnOrientationChanged(DependencyPropertyChangedEventArgs args)
        {
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }


        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register(
                "Length", typeof(double), typeof(Hexagon),
                  new UIPropertyMetadata(10d, new PropertyChangedCallback(Hexagon.OnLengthPropertyChanged)));

        private static void OnLengthPropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            (obj as Hexagon).OnLengthChanged(args);
        }

        protected virtual void OnLengthChanged(DependencyPropertyChangedEventArgs args)
        {
        }

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        // Hexagon height to width ratio is sqrt(3) to 2
        public static readonly double SizeFactor = Math.Sqrt(3) / 2;

        #region Member-Overrides

        /// <summary>
        /// Places six vertices 60 degrees apart on a circle centred in the box. For example, Length
        /// 20 with StrokeThickness 1 gives centre (10,10) and radius 9. The first vertex is (19,10)
        /// for Horizontal and (10,19) for Vertical, since the y axis points down.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                List<PathSegment> vertices = new List<PathSegment>(3);
                double length = Length / 2;
                double angleIncrementor = Math.PI / 3;

                Point center = new Point(length, length);

                // The radius is reduced by the stroke thickness so that the stroke stays within
                // the Length box.
                length -= StrokeThickness;

                var b = center;

                double polarAngle = Orientation == Orientation.Horizontal ? 0 : Math.PI / 2;

                for (int i = 0; i < 6; i++)
                {
                    var temp = new Point(Math.Cos(polarAngle) * length + center.X, Math.Sin(polarAngle) * length + center.Y);
                    vertices.Add(new LineSegment(temp, true));

                    // The figure starts at the first vertex, so the first line segment has zero
                    // length. The closed figure supplies the final edge back to the start.
                    if (i == 0)
                    {
                        b = temp;
                    }
                    polarAngle += angleIncrementor;
                }

                List<PathFigure> figures = new List<PathFigure>(1);
                PathFigure figure = new PathFigure(b, vertices, true);
                figures.Add(figure);

                PathGeometry geometry = new PathGeometry(figures, FillRule.EvenOdd, null);

                return geometry;
            }
        }

        #endregion
    }

    #endregion
}
