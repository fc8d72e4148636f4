/*
 * Draws a preview of the current ink tool in layered shapes: a base tool icon, circular stamp or
 * creative-pen swatches, and a sample stroke. Callers set CurrentTool and the toolset; each tool
 * is reduced to its effective tool for that toolset, then HideAllLayers, SetBasePenImageWithFill
 * and SetStrokeForTool redraw from it. A toolset change that alters the shown tool starts a flip
 * animation instead of redrawing at once, and ApplyPendingToolUpdate redraws from the stored
 * state. Nothing is drawn until UpdateComponentSize supplies DisplayUtils and sizes the layers.
 * The static helpers build the sample stroke brush from path and cap strings in a resource
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Animations;
using DraveZo;
using SMARTInkWindowTracker;


namespace InkToolbars.View.InkToolbar.Components
{
    public partial class CurrentFingerPenDisplay : BoardGrid, ICurrentPenDisplay
    {
        #region Dependency Properties

        public static readonly DependencyProperty InteractionStateProperty =
            DependencyProperty.Register("InteractionState", typeof (InteractionState), typeof (CurrentFingerPenDisplay),
                                        new UIPropertyMetadata(InteractionState.Hidden,
                                                               OnInteractionStatePropertyChanged));

        public InteractionState InteractionState
        {
            get { return (InteractionState) GetValue(InteractionStateProperty); }
            set { SetValue(InteractionStateProperty, value); }
        }


        private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((CurrentFingerPenDisplay)obj).OnInteractionStateChanged(args);
        }

        private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
        {

        }

        #endregion

        public CurrentFingerPenDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Suffix for size resource keys: empty, or an underscore plus the context given to
        /// SetContext.
        /// </summary>
        private string _context = "";

        /// <summary>
        /// Re-evaluates the stored tool against the new toolset with fromToolSetChange set, so the
        /// same-tool check in SetCurrentTool is skipped; setting the same toolset again does
        /// nothing.
        /// </summary>
        public void SetCurrentToolset(WindowEvaluationClass toolSet)
        {
            if (_toolSet != toolSet)
            {
                _toolSet = toolSet;
                SetCurrentTool(_currentTool, true);
            }
        }

        public InkTool CurrentTool
        {
            get { return _currentTool; }
            set { SetCurrentTool(value); } 
        }

        /// <summary>
        /// Keeps two tools: _currentTool is what the caller set, and _displayedTool is its
        /// effective form for _toolSet, which is what gets drawn. A null value is ignored and
        /// leaves the display unchanged.
        /// </summary>
        private void SetCurrentTool(InkTool value, bool fromToolSetChange = false)
        {
            if (value == null) return;

            InkTool newTool = value?.GetEffectiveToolForToolSet(_toolSet);

            // Skips the redraw when neither the requested tool nor its effective form has changed
            // by MatchesExact, so a different object that matches the old one also skips.
            if (!fromToolSetChange && _currentTool != null && _displayedTool != null && _currentTool.MatchesExact(value) && _displayedTool.MatchesExact(newTool))
            {
                return;
            }

            _currentTool = value;

            
            // Only a toolset change, with something already shown that differs from the new
            // effective tool, animates; the first display and ordinary tool changes redraw at once
            // in the else branch. Here the layers are not touched and the flip animation is
            // started on this control instead.
            if (fromToolSetChange && _displayedTool != null && !_displayedTool.Equals(newTool))
            {
                _displayedTool = newTool;
                var flipAnim = new CurrentToolFlipAnimation(this);
                flipAnim.Start();
            }
            else
            {
                _displayedTool = newTool;
                HideAllLayers();
                SetBasePenImageWithFill(newTool);
                SetStrokeForTool(newTool);
            }
        }

        public UIElement Element
        {
            get { return this; }
        }

        /// <summary>
        /// Recomputes the effective tool from _currentTool and _toolSet and redraws every layer,
        /// without the checks in SetCurrentTool.
        /// </summary>
        public void ApplyPendingToolUpdate()
        {
            InkTool newTool = _currentTool?.GetEffectiveToolForToolSet(_toolSet);
            HideAllLayers();
            SetBasePenImageWithFill(newTool);
            SetStrokeForTool(newTool);
        }


        private void HideAllLayers()
        {
            // Every layer is hidden first, so only the layers the new tool's branch makes visible
            // stay shown.
            this.rcPenBase.Visibility = this.imageStampExtra.Visibility = this.imageStampBackground.Visibility = this.rcInkPreview.Visibility = this.imageCreativeBackground.Visibility = this.imageCreativeExtra.Visibility = Visibility.Hidden;
        }

        private void SetStrokeForTool(InkTool tool)
        {
            // Does nothing before UpdateComponentSize has set _displayUtils; pen, highlighter and
            // custom tools get a sample stroke and other tool types hide it.
            if (_displayUtils != null && tool != null)
            {
                switch (tool.ToolType)
                {
                    case ToolType.Highlighter:
                    case ToolType.Pen:
                    case ToolType.Custom:
                        SetInkPreviewProperties(tool, "InkPreviewPath");
                        return;
                    default:
                        rcInkPreview.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        private void SetBasePenImageWithFill(InkTool tool)
        {
            // Select, erase, pen and highlighter tools show only the base icon with a fill from
            // resources. Creative custom pens also show a circular swatch of their brush over a
            // background circle, crayons and paintbrushes use the pen icon, and stamps show the
            // stamp icon plus the stamp image in a circle. A custom tool that is none of these, a
            // tool of the wrong class, or an unlisted tool type leaves every layer hidden.
            if (_displayUtils != null && tool != null)
            {
                switch (tool.ToolType)
                {
                    case ToolType.Select:
                        rcPenBase.Visibility = Visibility.Visible;
                        rcPenBase.Fill = (Brush) TryFindResource("finger_selection");
                        rcPenBase.RenderTransform = null;
                        break;
                    case ToolType.Erase:
                        rcPenBase.Visibility = Visibility.Visible;
                        rcPenBase.Fill = (Brush) TryFindResource("eraser");
                        rcPenBase.RenderTransform = null;
                        break;
                    case ToolType.Highlighter:
                    case ToolType.Pen:
                        rcPenBase.Visibility = Visibility.Visible;
                        rcPenBase.Fill = (Brush) TryFindResource("finger_pen");
                        rcPenBase.RenderTransform = null;
                        break;
                    case ToolType.Custom:
                            var customTool = tool as CustomInkTool;
                            if (customTool != null)
                            {
                                if (customTool.IsCreativePen)
                                {
                                    rcPenBase.Visibility = Visibility.Visible;
                                    rcPenBase.Fill = (Brush)this.TryFindResource("finger_pen");
                                    this.imageCreativeExtra.Fill = customTool.GetBrushForCreativePen();

                                    // The swatch is clipped to a circle centred at half the stamp
                                    // image width with that same radius; UpdateComponentSize
                                    // derives that width from StampPreviewDiameter minus margins.
                                    imageCreativeExtra.Clip = new EllipseGeometry(new Point(imageStampExtra.Width/2, imageStampExtra.Width/2), imageStampExtra.Width/2, imageStampExtra.Width/2);

                                    this.imageCreativeBackground.Visibility = this.imageCreativeExtra.Visibility = Visibility.Visible;
                                }
                                else if ((customTool.IsCrayon) || (customTool.IsPaintbrush))
                                {
                                    rcPenBase.Visibility = Visibility.Visible;
                                    rcPenBase.Fill = (Brush)this.TryFindResource("finger_pen");
                                    rcPenBase.RenderTransform = null;
                                }
                        }
                        break;
                    case ToolType.Stamp:
                        var stampTool = tool as StampInkTool;
                        if (stampTool != null)
                        {
                            rcPenBase.Visibility = Visibility.Visible;
                            rcPenBase.Fill = (Brush)this.TryFindResource("stamp_center");
                            this.imageStampExtra.Fill = new ImageBrush(stampTool.ImageSource);

                            imageStampExtra.Clip = new EllipseGeometry(new Point(imageStampExtra.Width/2, imageStampExtra.Width/2), imageStampExtra.Width/2, imageStampExtra.Width/2);
                            
                            this.imageStampBackground.Visibility = this.imageStampExtra.Visibility = Visibility.Visible;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the stroke, thickness, color, opacity, and dashing of the bound ink
        /// stroke according to the stroke properties of this tool
        /// </summary>
        /// <param name="inkTool"></param>
        /// <param name="pathResource"></param>
        private void SetInkPreviewProperties(InkTool inkTool, string pathResource)
        {
            var customInkTool = inkTool as CustomInkTool;
            var polylineTool = inkTool as PolylineInkTool;

            // Helpers and StudentPen toolsets show a fixed stroke drawing from resources instead
            // of one built from the tool's own properties.
            var isUsingOriginalInk = _toolSet == WindowEvaluationClass.Helpers || _toolSet == WindowEvaluationClass.StudentPen;

            if (!isUsingOriginalInk)
            {
                // If the tool is transparent or if it's a custom/creative tool, just hide the path and show the regular pen tip
                if ((polylineTool != null && polylineTool.PenColor.A == 0) || (customInkTool != null && customInkTool.IsCreativePen))
                {
                    rcInkPreview.Visibility = Visibility.Hidden;
                    return;
                }
            }

            var brush = new DrawingBrush();
            if (isUsingOriginalInk)
            {
                brush = this.TryFindResource("microsoft_ink_stroke") as DrawingBrush;
            }
            else
            {
                // Odd positions in a dash array are gap lengths and are doubled, so [2, 3, 1, 3]
                // becomes [2, 6, 1, 6]; a tool with no dash array gets an empty collection.
                var appliedDashArray = new DoubleCollection();
                if (polylineTool != null && polylineTool.DashArray != null)
                {
                    var index = 0;
                    foreach (double val in polylineTool.DashArray)
                    {
                        if (index % 2 == 1)
                        {
                            // its a break length, add an extra space
                            appliedDashArray.Add(val * 2);
                        }
                        else
                        {
                            appliedDashArray.Add(val);
                        }
                        index++;
                    }
                }

                // Preview thickness grows linearly with pen width up to a threshold of 6, or 21
                // for highlighters and custom tools, then stays at the maximum, and MIN_PEN_WIDTH
                // keeps it above zero. With InkPreviewMaxWidth at 4, a pen of width 3 gives 0.75 +
                // 3*4/6 = 2.75, and any width above 6 gives 4.75.
                var maxThickness = (double)FindResource("InkPreviewMaxWidth");
                var thicknessThreshold = PEN_WIDTH_THRESHOLD;
                if ((polylineTool != null && polylineTool.IsHighlighter) || customInkTool != null)
                {
                    thicknessThreshold = WIDE_PEN_WIDTH_THRESHOLD;
                }
                var strokeThickness = 0.0;
                // A custom tool's width is used when there is one, otherwise the polyline tool's.
                var penWidth = customInkTool != null ? customInkTool.PenWidth : polylineTool.PenWidth;
                if (penWidth > thicknessThreshold)
                {
                    strokeThickness = MIN_PEN_WIDTH + maxThickness;
                }
                else
                {
                    strokeThickness = MIN_PEN_WIDTH + ((penWidth*maxThickness)/thicknessThreshold);
                }

                if (polylineTool != null)
                {
                    brush = CreateBrushForPenProperties(Resources, pathResource, polylineTool.PenColor, strokeThickness,
                                                        polylineTool.Opacity, appliedDashArray, polylineTool.MarkerStart,
                                                        polylineTool.MarkerEnd);
                }
                else if (customInkTool != null)
                {
                    // Custom tools get a solid stroke at full opacity with no dashes or end
                    // markers.
                    brush = CreateBrushForPenProperties(Resources, pathResource, customInkTool.Color, strokeThickness, 1.0);
                }
            }
            
            // A null brush, as when the fixed stroke resource is missing or not a DrawingBrush,
            // leaves the preview hidden as HideAllLayers left it.
            if (brush != null)
            {
                rcInkPreview.Visibility = Visibility.Visible;
                rcInkPreview.Fill = brush;
            }
        }

        /// <summary>
        /// Builds a uniformly stretched brush from the named path geometry drawn with a round
        /// dash-capped pen, plus optional start and end marker shapes filled in the pen colour;
        /// opacity is set on the whole brush rather than on the colour.
        /// </summary>
        internal static DrawingBrush CreateBrushForPenProperties(ResourceDictionary dict, string pathResource, Color penColor, double strokeThickness, double opacity = 1.0, IEnumerable<double> dashArray = null, string startMarker = null, string endMarker = null)
        {
            var brush = new DrawingBrush();
            var drawingGroup = new DrawingGroup();
            var pen = new Pen(new SolidColorBrush(penColor), strokeThickness);
            brush.Opacity = opacity;
            // The cap pen is cloned before the dash style is set, so markers are outlined with a
            // solid pen even on a dashed line.
            var capPen = pen.Clone();
            
            var geom = GetLineGeometry(dict, pathResource);

            var pathDrawing = new GeometryDrawing(null, pen, geom);
            pen.DashCap = PenLineCap.Round;
            if (dashArray != null)
            {
                pen.DashStyle = new DashStyle(dashArray, 0.0);
            }
            drawingGroup.Children.Add(pathDrawing);

            if (!string.IsNullOrEmpty(startMarker))
            {
                Point startPoint, endPoint;
                // GetPointAtFractionLength returns a point and the tangent there; the tangent 1%
                // along sets the marker's rotation and the exact start point (0%) its position.
                geom.GetPointAtFractionLength(0.01, out startPoint, out endPoint);
                // Atan2 of the tangent in degrees plus 180 and another 180, so the start marker
                // turns by the tangent angle itself: a tangent of (1, 0) gives 360, a full turn
                // that leaves it unrotated.
                var angleAlpha = (Math.Atan2(endPoint.Y, endPoint.X) + Math.PI)*180.0/Math.PI + 180;
                // Rotation comes before translation in the group, so the cap shape turns about its
                // own origin and is then moved onto the line.
                var transformGroup = new TransformGroup();
                transformGroup.Children.Add(new RotateTransform(angleAlpha));
                geom.GetPointAtFractionLength(0.0, out startPoint, out endPoint);
                transformGroup.Children.Add(new TranslateTransform(startPoint.X, startPoint.Y));
                var startLineGroup = new DrawingGroup();
                startLineGroup.Transform = transformGroup;
                var startDrawing = new GeometryDrawing(new SolidColorBrush(penColor), capPen, GetCapGeometry(dict, startMarker));
                startLineGroup.Children.Add(startDrawing);
                drawingGroup.Children.Add(startLineGroup);
            }

            if (!string.IsNullOrEmpty(endMarker))
            {
                Point sPoint, ePoint;
                geom.GetPointAtFractionLength(0.99, out sPoint, out ePoint);
                // The end marker uses the tangent at 99% and adds only 180 degrees, so a tangent
                // of (1, 0) turns it by 180; it is then moved to the exact end point.
                var angle = (Math.Atan2(ePoint.Y, ePoint.X) + Math.PI) * 180.0 / Math.PI;
                var tGroup = new TransformGroup();
                tGroup.Children.Add(new RotateTransform(angle));
                geom.GetPointAtFractionLength(1.0, out sPoint, out ePoint);
                tGroup.Children.Add(new TranslateTransform(sPoint.X, sPoint.Y));
                var endLineGroup = new DrawingGroup();
                endLineGroup.Transform = tGroup;
                var endDrawing = new GeometryDrawing(new SolidColorBrush(penColor), capPen, GetCapGeometry(dict, endMarker));
                endLineGroup.Children.Add(endDrawing);
                drawingGroup.Children.Add(endLineGroup);
            }

            brush.Drawing = drawingGroup;
            // Uniform stretch scales the whole drawing, markers included, to fit the filled shape
            // without distortion.
            brush.Stretch = Stretch.Uniform;

            return brush;
        }

        /// <summary>
        /// Picks a cap shape from the marker name by substring, testing Arrow, Square, Circle and
        /// Diamond in that order so the first match wins; a name with none of these, a missing key,
        /// a non-string value or a null dictionary gives null.
        /// </summary>
        internal static Geometry GetCapGeometry(ResourceDictionary dict, string url)
        {
            string capCoordinateDef = null;
            if (dict != null)
            {
                if (url.Contains("Arrow") && dict.Contains("InkPreviewCapTriangle"))
                {
                    capCoordinateDef = dict["InkPreviewCapTriangle"] as string;
                }
                else if (url.Contains("Square") && dict.Contains("InkPreviewCapSquare"))
                {
                    capCoordinateDef = dict["InkPreviewCapSquare"] as string;
                }
                else if (url.Contains("Circle") && dict.Contains("InkPreviewCapCircle"))
                {
                    capCoordinateDef = dict["InkPreviewCapCircle"] as string;
                }
                else if (url.Contains("Diamond") && dict.Contains("InkPreviewCapDiamond"))
                {
                    capCoordinateDef = dict["InkPreviewCapDiamond"] as string;
                }
            }

            if (capCoordinateDef != null)
            {
                return Geometry.Parse(capCoordinateDef);
            }
            return null;
        }

        /// <summary>
        /// Parses the path data string under the key into a PathGeometry, which provides
        /// GetPointAtFractionLength for marker placement; a missing key or a non-string value gives
        /// null.
        /// </summary>
        internal static PathGeometry GetLineGeometry(ResourceDictionary dict, string resource)
        {
            if(dict.Contains(resource))
            {
                var coordinatesDef = dict[resource] as string;
                if (coordinatesDef != null)
                {
                    var geom = new PathGeometry();
                    geom.AddGeometry(Geometry.Parse(coordinatesDef));
                    return geom;
                }
            }
            return null;
        }

        /// <summary>
        /// Joins the three parts with no separator, e.g. ("a", "pen", "_b") gives "apen_b".
        /// </summary>
        public static string GetResourceIDForPenType(string identifier, string penType, string context)
        {
            return string.Format("{0}{1}{2}", identifier, penType, context);
        }

        /// <summary>
        /// Maps a pen type case-insensitively to a resource key; null, empty or unknown names fall
        /// back to "pen". Masks add "_mask" except for text and shape pens, which share "pen_mask":
        /// "FancyPen" gives "creative" or "creative_mask", and "Shape" gives "shapes_pen" or
        /// "pen_mask".
        /// </summary>
        public static string GetResourceKeyForPenType(string penType, bool isMask)
        {
            string penTypeLower = "pen";
            bool isForInk = false;
            if(!string.IsNullOrEmpty(penType))
            {
                switch (penType.ToLowerInvariant())
                {
                    case "fancypen":
                        penTypeLower = "creative";
                        break;
                    case "highlighter":
                        penTypeLower = "highlighter";
                        break;
                    case "calligraphic":
                        penTypeLower = "calligraphy";
                        break;
                    case "text":
                        isForInk = true;
                        penTypeLower = "text_pen";
                        break;
                    case "shape":
                        isForInk = true;
                        penTypeLower = "shapes_pen";
                        break;
                    case "magic":
                        penTypeLower = "magic";
                        break;
                    case "crayon":
                        penTypeLower = "crayon";
                        break;
                    case "brush":
                        penTypeLower = "brush";
                        break;
                }
            }

            if (isMask)
            {
                if (!isForInk)
                {
                    return penTypeLower + "_mask";
                }
                
                    return "pen_mask";
            }
            return penTypeLower;
        }

        #region Public interface

        public void SetContext(string context)
        {
            // A context "x" becomes "_x", so size lookups read keys such as
            // ToolDisplayImageWidth_x; it only takes effect at the next UpdateComponentSize that
            // runs, which needs a first call or a size change.
            this._context = string.IsNullOrEmpty(context) ? "" : "_" + context;             
        }
        #endregion


        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Runs only on the first call or a size change. Each swatch is the preview diameter
            // minus its margins, so a diameter of 40 with margins of 4 on each side gives 32.
            if (_displayUtils == null || _toolbarSize != size)
            {
                _displayUtils = dispUtils;
                _toolbarSize = size;
                this.FlowDirection = dispUtils.FlowDirection;
                this.Width = (double)dispUtils.GetResource(size, "ToolDisplayImageWidth" + _context);
                this.Height = (double)dispUtils.GetResource(size, "ToolDisplayImageHeight" + _context);
                _defaultPenColor = (Color)dispUtils.GetResource(size, "defaultGrayColor");

                imageStampBackground.Stroke = (SolidColorBrush)_displayUtils.GetResource(_toolbarSize, "DarkGrayBrush");
                imageStampBackground.Width = imageStampBackground.Height = (double)dispUtils.GetResource(size, "StampPreviewDiameter" + _context);
                imageStampExtra.Width = imageStampBackground.Width - (imageStampExtra.Margin.Left + imageStampExtra.Margin.Right);
                imageStampExtra.Height = imageStampBackground.Height - (imageStampExtra.Margin.Bottom + imageStampExtra.Margin.Top);

                imageCreativeBackground.Stroke = (SolidColorBrush)_displayUtils.GetResource(_toolbarSize, "DarkGrayBrush");
                imageCreativeBackground.Width = imageCreativeBackground.Height = (double)dispUtils.GetResource(size, "StampPreviewDiameter" + _context);
                imageCreativeExtra.Width = imageCreativeBackground.Width - (imageCreativeExtra.Margin.Left + imageCreativeExtra.Margin.Right);
                imageCreativeExtra.Height = imageCreativeBackground.Height - (imageCreativeExtra.Margin.Bottom + imageCreativeExtra.Margin.Top);

                rcInkPreview.Height = (double)_displayUtils.GetResource(_toolbarSize, "InkPreviewHeight");

                // Reassigning the stored tool records it as displayed, and the redraw after it
                // applies the new sizes even when the same-tool check returns early.
                CurrentTool = _currentTool;
                ApplyPendingToolUpdate();
            }

        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Constants for the preview stroke thickness worked out in SetInkPreviewProperties.
        /// </summary>
        private const double MIN_PEN_WIDTH = .75;
        private const double PEN_WIDTH_THRESHOLD = 6.0;
        private const double WIDE_PEN_WIDTH_THRESHOLD = 21.0;
        /// <summary>
        /// Starts as a selection tool, so the first UpdateComponentSize draws the selection icon.
        /// </summary>
        private InkTool _currentTool = new SelectionTool();
        private InkTool _displayedTool;

        private Color _defaultPenColor;

        private DisplayUtils _displayUtils;
        /// <summary>
        /// Default toolset until SetCurrentToolset is called; it builds the stroke preview from
        /// tool properties.
        /// </summary>
        private WindowEvaluationClass _toolSet = WindowEvaluationClass.Booster;
        private ToolbarSize _toolbarSize;

        #endregion
    }
}
