/*
 * Draws a preview of one favourite ink tool by layering several shapes. rcPenBase holds the tool
 * image. rectPhysicalPenRect and rectCurrentToolRect are colour overlays shaped by opacity masks,
 * and two stamp ellipses carry the creative-pen preview. Setting CurrentTool picks the drawing
 * path by tool type. Each Set*Images helper does nothing until UpdateComponentSize has stored the
 * DisplayUtils and toolbar size, so that call must come first. UpdateComponentSize,
 * SetCurrentToolset and the setter itself all redraw by assigning CurrentTool again. SetContext
 * adds a suffix to every size resource key, so it must run before UpdateComponentSize for those
 * keys to take effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.View.BoardAwareControls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
    public partial class FavoritePenDisplay : Grid, ISizingComponent
    {
        #region Dependency Properties

        /// <summary>
        /// Registered in the static constructor with default InteractionState.Hidden.
        /// </summary>
        public static readonly DependencyProperty InteractionStateProperty;

        #endregion

        #region Private Variables

        private Color _defaultPenColor;
        private DraveZo.InkTool _currentTool;
        private DisplayUtils _displayUtils;
        private ToolbarSize _toolbarSize;
        /// <summary>
        /// Indexed by the numeric value of FavoriteSpecialToolType, so entry order must match the
        /// enum, and a value outside 0 to 7 throws IndexOutOfRangeException.
        /// </summary>
        private string[] _specialToolImageName = new string[] { "toolbox_flashlight", "toolbox_magnifier", "toolbox_screenshade", "toolbox_convert", "capture_rect", "capture_window", "capture_display", "capture_freehand" };
        /// <summary>
        /// Empty, or "_" plus the context, appended to resource keys.
        /// </summary>
        private string _context = "";
        /// <summary>
        /// False when the toolset has hidden tool changes; pen and highlighter colour overlays are
        /// then hidden.
        /// </summary>
        private bool _shouldShowColor = true;
        /// <summary>
        /// One frozen brush shared by every instance for the creative pen's colour overlay.
        /// </summary>
        private static Brush _creativePenBrush = null;

        #endregion

        #region Constructor

        static FavoritePenDisplay()
        {
            InteractionStateProperty = DependencyProperty.Register("InteractionState",
                                                            typeof(InteractionState),
                                                            typeof(FavoritePenDisplay),
                                                            new UIPropertyMetadata(InteractionState.Hidden,
                                                                new PropertyChangedCallback(OnInteractionStatePropertyChanged))
                                                            );

            // Diagonal gradient from top-left to bottom-right: solid red up to 0.35, blending
            // through yellow and green, then solid blue from 0.65.
            _creativePenBrush = new LinearGradientBrush(
                new GradientStopCollection()
                {
                        new GradientStop(Colors.Red, 0),
                        new GradientStop(Colors.Red, 0.35),
                        new GradientStop(Colors.Yellow, 0.42),
                        new GradientStop(Colors.Green, 0.58),
                        new GradientStop(Colors.Blue, 0.65),
                        new GradientStop(Colors.Blue, 1),
                },
                new Point(0, 0),
                new Point(1, 1));

            // Freezing makes the shared static brush read-only, so every instance can use it
            // without change tracking.
            if (_creativePenBrush.CanFreeze)
            {
                _creativePenBrush.Freeze();
            }
        }

        public FavoritePenDisplay()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The setter resets the creative-pen stamp ellipses to hidden, then draws according to the
        /// tool's runtime type. The type checks are ordered, so a StampInkTool is caught inside the
        /// CustomInkTool branch.
        /// </summary>
        public DraveZo.InkTool CurrentTool
        {
            get
            {
                return _currentTool;
            }
            set
            {
                _currentTool = value;

                imageStampExtra.Visibility = Visibility.Hidden;
                imageStampBackground.Visibility = Visibility.Hidden;

                // Null tool
                if (value == null)
                {
                    // A null tool is stored as a new SelectionTool, so later redraws through
                    // UpdateComponentSize or SetCurrentToolset show the selection image.
                    rcPenBase.Fill = null;
                    rectCurrentToolRect.Fill = null;
                    _currentTool = new SelectionTool();
                }
                else if (value is PolylineInkTool)
                {
                    PolylineInkTool tool = value as PolylineInkTool;

                    // Show pen and highlighter images
                    if (value.ToolType == ToolType.Highlighter)
                    {
                        SetHighlighterImages();
                    }
                    else
                    {
                        // Also show physical pen color.
                        // if colored pen
                        SetPenImages(tool.PenWidth, tool.GetResourceKey(), false);
                    }

                    // Both overlays take the polyline pen's colour; their masks and visibility
                    // come from the image helper called just before.
                    rectCurrentToolRect.Fill = new SolidColorBrush(tool.PenColor);
                    rectPhysicalPenRect.Fill = rectCurrentToolRect.Fill;
                }
                else if (value is CustomInkTool)
                {
                    if (value is StampInkTool)
                    {
                        StampInkTool stampTool = value as StampInkTool;

                        if (stampTool != null)
                        {
                            // The stamp image fills the base shape and both overlays are hidden.
                            // The early return skips the custom-pen colour logic below.
                            rcPenBase.Fill = new ImageBrush(stampTool.ImageSource);
                            rcPenBase.Margin = new Thickness(1.0);

                            rectPhysicalPenRect.Visibility = Visibility.Hidden;
                            rectCurrentToolRect.Visibility = Visibility.Hidden;

                            return;
                        }
                    }

                    // Should show pen and color.
                    CustomInkTool customTool = value as CustomInkTool;

                    // Treat the custom pen as an thinner pen
                    SetPenImages(6, customTool.GetResourceKey(), customTool.Color.A == 0);
                    // The custom pen is drawn with width 6. A fully transparent colour (alpha 0)
                    // hides the current-tool overlay, and creative pens use the shared gradient.
                    rectCurrentToolRect.Fill = customTool.IsCreativePen ? _creativePenBrush : new SolidColorBrush(customTool.Color);

                    // No need to adjust rectPhysicalPenRect if this value is null.
                    if (rectPhysicalPenRect.OpacityMask != null)
                    {
                        // The physical overlay takes the new fill only if some earlier path has
                        // already given it a mask.
                        rectPhysicalPenRect.Fill = rectCurrentToolRect.Fill;
                    }

                    if (customTool.IsCreativePen)
                    {
                        imageStampExtra.Fill = customTool.GetBrushForCreativePen();
                        // The clip is a circle whose diameter equals the ellipse's Width, centred
                        // on it, so the creative-pen brush shows as a disc.
                        imageStampExtra.Clip = new EllipseGeometry(new Point(imageStampExtra.Width / 2, imageStampExtra.Width / 2), imageStampExtra.Width / 2, imageStampExtra.Width / 2);
                        imageStampBackground.Visibility = Visibility.Visible;
                        imageStampExtra.Visibility = Visibility.Visible;
                    }
                }
                else if (value is SelectionTool)
                {
                    // Show selection tool
                    SetSelectionImages();
                }
                else if (value is EraserInkTool)
                {
                    // Show eraser
                    SetEraserImages();
                }
                else if (value is FavoriteSpecialTool)
                {
                    SetFavoriteSpecialToolImages();
                }
            }
        }

        /// <summary>
        /// A null toolset counts as showing colour. The tool is then redrawn with the new flag.
        /// </summary>
        public void SetCurrentToolset(ToolSet toolSet)
        {
            _shouldShowColor = toolSet == null || !toolSet.HasHiddenToolChanges;
            CurrentTool = _currentTool;
        }

        #endregion

        #region Private Methods

        private void SetSelectionImages()
        {
            if (_displayUtils != null)
            {
                rcPenBase.Fill = (Brush)TryFindResource("cursor");
                rectPhysicalPenRect.Visibility = Visibility.Hidden;
                rectCurrentToolRect.Visibility = Visibility.Hidden;
            }
        }

        private void SetEraserImages()
        {
            if (_displayUtils != null)
            {
                rcPenBase.Fill = (Brush)TryFindResource("eraser");
                rectPhysicalPenRect.Visibility = Visibility.Hidden;
                rectCurrentToolRect.Visibility = Visibility.Hidden;
            }
        }

        private void SetHighlighterImages()
        {
            if (_displayUtils != null)
            {
                // The highlighter always uses the thickest-pen mask for its colour overlay,
                // whatever its width.
                rcPenBase.Fill = (Brush)TryFindResource("highlighter");
                rectPhysicalPenRect.Visibility = Visibility.Visible;

                // Treat this as an thickest pen
                if (_shouldShowColor)
                {
                    rectCurrentToolRect.Visibility = Visibility.Visible;
                }
                else
                {
                    rectCurrentToolRect.Visibility = Visibility.Hidden;
                }

                rectPhysicalPenRect.OpacityMask = (Brush)TryFindResource("highlighter_mask");
                // Resource keys carry the context suffix, for example
                // "ToolDisplayThickestPenMask_abc" for context "abc".
                rectCurrentToolRect.OpacityMask = new ImageBrush((ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayThickestPenMask" + _context));
            }
        }

        /// <summary>
        /// penType selects the base image and the physical-overlay mask through CurrentPenDisplay.
        /// penWidth is mapped to a PenSize that picks the shape mask for the colour overlay.
        /// </summary>
        private void SetPenImages(int penWidth, string penType, bool bPenIsTransparent = false)
        {
            if (_displayUtils != null)
            {
                rcPenBase.Fill = (Brush)TryFindResource(CurrentPenDisplay.GetResourceKeyForPenType(penType, false));

                // Checking _shouldShowColor prevents showing the color for a hidden tool that might look like a pen.
                if (_shouldShowColor)
                {
                    // The physical overlay's mask is updated only when colour is shown; otherwise
                    // the overlay is just hidden and keeps its previous mask.
                    rectPhysicalPenRect.OpacityMask = (Brush)TryFindResource(CurrentPenDisplay.GetResourceKeyForPenType(penType, true));
                    rectPhysicalPenRect.Visibility = Visibility.Visible;
                }
                else
                {
                    rectPhysicalPenRect.Visibility = Visibility.Hidden;
                }

                PenSize penSize = ToolManagerHelper.GetInkToolPenWidthFromSB(penWidth);
                ImageSource penShape = null;

                // Note: the special fancy pen shapes differ from the regular ones.
                // There is no maskForFancyPens.
                if (penType != "fancypen")
                {
                    // Each PenSize maps to its own mask key; an unlisted size leaves penShape
                    // null.
                    switch (penSize)
                    {
                        case PenSize.Thinnest:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayThinnestPenMask" + _context);
                                break;
                            }
                        case PenSize.Thin:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayThinPenMask" + _context);
                                break;
                            }
                        case PenSize.Medium:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayThickPenMask" + _context);
                                break;
                            }
                        case PenSize.Large:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayThickestPenMask" + _context);
                                break;
                            }
                        case PenSize.Huge:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayPenwidth5PenMask" + _context);
                                break;
                            }
                        case PenSize.Colossal:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayPenwidth6PenMask" + _context);
                                break;
                            }
                        case PenSize.Gigantic:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayPenwidth7PenMask" + _context);
                                break;
                            }
                        case PenSize.Maximum:
                            {
                                penShape = (ImageSource)_displayUtils.GetResource(_toolbarSize, "ToolDisplayPenwidth8PenMask" + _context);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }

                // The colour overlay is shown only with a shape mask, colour allowed and a
                // non-transparent pen. A "fancypen" never gets a mask, so its colour overlay is
                // always hidden.
                if (null != penShape && _shouldShowColor && !bPenIsTransparent)
                {
                    rectCurrentToolRect.OpacityMask = new ImageBrush(penShape);
                    rectCurrentToolRect.Visibility = Visibility.Visible;
                }
                else
                {
                    rectCurrentToolRect.Visibility = Visibility.Hidden;
                }
            }
        }

        private void SetFavoriteSpecialToolImages()
        {
            if ((_displayUtils != null) && (_currentTool is FavoriteSpecialTool))
            {
                FavoriteSpecialToolType toolType = (_currentTool as FavoriteSpecialTool).SpecialTooType;
                // The enum value indexes the image-name table, for example value 0 gives
                // "toolbox_flashlight".
                string imageName = _specialToolImageName[(int)toolType];
                rcPenBase.Fill = (Brush)TryFindResource(imageName);
                // Special tool images get a margin of 2, unlike the margin of 1 used for stamps.
                rcPenBase.Margin = new Thickness(2.0);

                rectPhysicalPenRect.Visibility = Visibility.Hidden;
                rectCurrentToolRect.Visibility = Visibility.Hidden;
            }
        }

        public void SetPhysicalToolColor(System.Windows.Media.Color c)
        {
        }

        #endregion

        #region ISizeComponent

        /// <summary>
        /// For example, "abc" becomes "_abc"; null or empty clears the suffix.
        /// </summary>
        public void SetContext(string context) { _context = string.IsNullOrEmpty(context) ? "" : "_" + context; }

        /// <summary>
        /// Stores the sizing source for the image helpers and reads the size-dependent dimensions.
        /// It then redraws the current tool, which is how a tool set before this call first becomes
        /// visible.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _displayUtils = dispUtils;
            _toolbarSize = size;
            FlowDirection = dispUtils.FlowDirection;
            Width = (double)dispUtils.GetResource(size, "ToolDisplayImageWidth" + _context);
            Height = (double)dispUtils.GetResource(size, "ToolDisplayImageHeight" + _context);

            imageStampBackground.Stroke = (SolidColorBrush)_displayUtils.GetResource(_toolbarSize, "DarkGrayBrush");
            // The stamp background is a circle whose diameter comes from the size resources.
            imageStampBackground.Width = imageStampBackground.Height = (double)_displayUtils.GetResource(_toolbarSize, "StampPreviewDiameter" + _context);
            // The inner ellipse is the diameter minus its margins; for example, diameter 30 with
            // 2-unit margins on each side gives 26.
            imageStampExtra.Width = imageStampBackground.Width - (imageStampExtra.Margin.Left + imageStampExtra.Margin.Right);
            imageStampExtra.Height = imageStampBackground.Height - (imageStampExtra.Margin.Bottom + imageStampExtra.Margin.Top);

            _defaultPenColor = (Color)dispUtils.GetResource(size, "defaultGrayColor");

            // Update current tool
            CurrentTool = _currentTool;
        }

        #endregion

        #region Dependency Properties Accessors

        public InteractionState InteractionState
        {
            get { return (InteractionState)GetValue(InteractionStateProperty); }
            set { SetValue(InteractionStateProperty, value); }
        }

        /// <summary>
        /// Forwards the change from the static dependency-property callback to the instance it
        /// belongs to.
        /// </summary>
        private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((obj as FavoritePenDisplay)).OnInteractionStateChanged(args);
        }

        #endregion

        #region Private Callbacks

        private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
        {
            return;
        }

        #endregion
    }
}
