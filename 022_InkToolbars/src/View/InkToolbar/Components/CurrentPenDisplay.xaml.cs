/*
 * Shows the currently selected ink tool as stacked layers: a base pen image, a coloured pen
 * overlay shaped by a mask resource, a round stamp ring, and an ink-preview stroke. A tool set
 * through CurrentTool or SetCurrentToolset is first resolved for the current toolset with
 * GetEffectiveToolForToolSet. The display is then redrawn at once through HideAllLayers,
 * SetBasePenImageWithFill and SetStrokeForTool, or a flip animation is started. Nothing is drawn
 * until UpdateComponentSize supplies _displayUtils; that call sizes the layers and then draws the
 * stored tool through ApplyPendingToolUpdate. SetContext must come before sizing, because its
 * suffix is only read when the size resources are looked up. The static helpers build the preview
 * DrawingBrush from path-markup strings kept in a resource dictionary.
 */
namespace InkToolbars.View.InkToolbar.Components
{
  using InkToolbars.View.BoardAwareControls;
  using InkToolbars.View.InkToolbar.Animations;
  using DraveZo;
  using SMARTInkWindowTracker;
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for CurrentPenDisplay.xaml
  /// </summary>
  public partial class CurrentPenDisplay : BoardGrid, ISizingComponent, ICurrentPenDisplay
  {
    #region Constructor

    public CurrentPenDisplay()
    {
      InitializeComponent();
    }

    #endregion Constructor

    #region Static Members

    /// <summary>
    /// Returns the shared rainbow gradient built and frozen in the static constructor, which is
    /// also the overlay fill for creative pens.
    /// </summary>
    internal static Brush CreativePenFillBrush
    {
      get
      {
        return _creativePenBrush;
      }
    }

    #endregion Static Members

    #region Instance Members

    /// <summary>
    /// Pen widths up to the threshold map linearly onto a preview thickness from MIN_PEN_WIDTH to
    /// MIN_PEN_WIDTH plus the InkPreviewMaxWidth resource; wider pens are clamped to the top.
    /// Highlighters and custom pens use the wide threshold instead.
    /// </summary>
    private const double MIN_PEN_WIDTH = .75;
    private const double PEN_WIDTH_THRESHOLD = 6;
    private const double WIDE_PEN_WIDTH_THRESHOLD = 21;
    /// <summary>
    /// Either empty or "_" plus the context name; it is appended to the size resource keys in
    /// UpdateComponentSize.
    /// </summary>
    private string _context = "";
    private Color _defaultPenColor;
    /// <summary>
    /// Holds the tool as assigned, before it is resolved for a toolset, so it can be resolved again
    /// when the toolset changes. It starts as a selection tool, so a redraw before any assignment
    /// still has a tool to resolve.
    /// </summary>
    private InkTool _currentTool = new SelectionTool();
    /// <summary>
    /// The resolved tool last drawn. It is compared with the newly resolved tool to choose between
    /// an immediate redraw and the flip animation.
    /// </summary>
    private InkTool _displayedTool;
    private WindowEvaluationClass _toolset = WindowEvaluationClass.ActivPrimary;

    /// <summary>
    /// Acts only on a real change. It then replays the stored tool with the toolset flag set, which
    /// forces a redraw even when the tool itself is unchanged.
    /// </summary>
    public void SetCurrentToolset( WindowEvaluationClass toolSet )
    {
      if ( toolSet != _toolset )
      {
        _toolset = toolSet;
        SetCurrentTool( _currentTool, true );
      }
    }

    public InkTool CurrentTool
    {
      get { return _currentTool; }
      set { SetCurrentTool( value ); }
    }

    /// <summary>
    /// A null value is ignored and the previous tool stays shown. Otherwise the display redraws
    /// when the change comes from a toolset switch, or when the resolved tool differs from the
    /// stored tool, from the displayed tool, or from the value passed in. Assigning the same tool
    /// again, when it resolves to itself and is already displayed, does nothing.
    /// </summary>
    private void SetCurrentTool( InkTool value, bool fromToolSetChange = false )
    {
      if ( value == null )
      {
        return;
      }

      InkTool tool = value != null ? value.GetEffectiveToolForToolSet( _toolset ) : new SelectionTool();
      if ( fromToolSetChange ||
        _currentTool == null ||
        !_currentTool.MatchesExact( tool ) ||
        _displayedTool == null ||
        !_displayedTool.Equals( tool ) ||
        value != null && !value.Equals( tool ) )
      {
        // The unresolved value is stored, not the resolved tool.
        _currentTool = value;
        // The flip animation runs only on a toolset switch that changes the displayed tool while
        // something is already shown. Every other case, including the first display, redraws
        // immediately. _displayedTool is updated before the animation is started.
        if ( fromToolSetChange && _displayedTool != null && !_displayedTool.Equals( tool ) )
        {
          _displayedTool = tool;
          CurrentToolFlipAnimation anim = new CurrentToolFlipAnimation( this );
          anim.Start();
        }
        else
        {
          _displayedTool = tool;
          // The layers must be hidden first, because the draw methods only switch on the layers
          // the new tool needs. Without this, for example, a previous stamp's ring would stay
          // visible over a pen.
          HideAllLayers();
          SetBasePenImageWithFill( tool );
          SetStrokeForTool( tool );
        }
      }
    }

    public UIElement Element
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Redraws from the stored tool without any change check or animation. If _currentTool is null,
    /// the tool passed on is null, both draw methods return early, and every layer stays hidden.
    /// </summary>
    public void ApplyPendingToolUpdate()
    {
      InkTool tool = _currentTool != null ? _currentTool.GetEffectiveToolForToolSet( _toolset ) : null;
      HideAllLayers();
      SetBasePenImageWithFill( tool );
      SetStrokeForTool( tool );
    }

    private void HideAllLayers()
    {
      rectPhysicalPenRect.Visibility = 
      rcInkPreview.Visibility = 
      imageStampBackground.Visibility =
      imageStampExtra.Visibility =
      rcPenBase.Visibility = Visibility.Collapsed;
    }
    
    /// <summary>
    /// Returns early until UpdateComponentSize has run. Only custom tools, pens and highlighters
    /// get an ink preview.
    /// </summary>
    private void SetStrokeForTool( InkTool tool )
    {
      if ( _displayUtils == null || tool == null )
        return;
      switch ( tool.ToolType )
      {
        case ToolType.Custom:
        case ToolType.Pen:
        case ToolType.Highlighter:
          SetInkPreviewProperties( tool, "InkPreviewPath" );
          break;
        default:
          rcInkPreview.Visibility = Visibility.Collapsed;
          break;
      }
    }

    private void SetBasePenImageWithFill( InkTool tool )
    {
      if ( _displayUtils == null || tool == null )
        return;
      // In the MasterControl and LockdownProfile toolsets, custom tools are drawn through their
      // renderable tool, and the coloured overlays are hidden below.
      bool isADK = _toolset == WindowEvaluationClass.MasterControl || _toolset == WindowEvaluationClass.LockdownProfile;
      InkTool renderableTool = tool;
      if ( isADK && tool is CustomInkTool )
      {
        // The switch below then uses the renderable tool's type, so a custom tool can land in the
        // Pen or Highlighter branch.
        renderableTool = ( tool as CustomInkTool ).GetRenderableTool( true );
      }
      switch ( renderableTool.ToolType )
      {
        // An unknown type shows nothing, because every layer was collapsed beforehand.
        case ToolType.stpeUnknown:
          break;
        case ToolType.Select:
          rcPenBase.Visibility = Visibility.Visible;
          rcPenBase.Fill = (Brush)TryFindResource( "cursor" );
          rcPenBase.RenderTransform = null;
          break;
        case ToolType.Erase:
          rcPenBase.Visibility = Visibility.Visible;
          rcPenBase.Fill = (Brush)TryFindResource( "eraser" );
          rcPenBase.RenderTransform = null;
          break;
        case ToolType.Highlighter:
          {
            PolylineInkTool poly = renderableTool as PolylineInkTool;
            if ( poly == null )
              break;
            rcPenBase.Visibility = Visibility.Visible;
            rcPenBase.Fill = (Brush)TryFindResource( "highlighter" );
            rcPenBase.RenderTransform = null;
            rectPhysicalPenRect.OpacityMask = (Brush)TryFindResource( "highlighter_mask" );
            // Hidden rather than Collapsed, so the overlay keeps its layout space in the grid
            // while it is invisible.
            rectPhysicalPenRect.Visibility = isADK ? Visibility.Hidden : Visibility.Visible;
            rectPhysicalPenRect.Fill = new SolidColorBrush( poly.PenColor );
            break;
          }
        case ToolType.Pen:
          {
            PolylineInkTool poly = renderableTool as PolylineInkTool;
            if ( poly == null )
              break;
            rectPhysicalPenRect.Fill = new SolidColorBrush( poly.PenColor );
            rcPenBase.Visibility = Visibility.Visible;
            // The base image and mask keys both come from the pen's resource key. For example,
            // "Calligraphic" gives "calligraphy" and "calligraphy_mask".
            rcPenBase.Fill = (Brush)TryFindResource( GetResourceKeyForPenType( poly.GetResourceKey(), false ) );
            rcPenBase.RenderTransform = null;
            rectPhysicalPenRect.OpacityMask = (Brush)TryFindResource( GetResourceKeyForPenType( poly.GetResourceKey(), true ) );
            rectPhysicalPenRect.Visibility = isADK ? Visibility.Hidden : Visibility.Visible;
            break;
          }
        case ToolType.Custom:
          {
            CustomInkTool custom = renderableTool as CustomInkTool;
            if ( custom == null )
              break;
            rcPenBase.Visibility = Visibility.Visible;
            // A creative pen in MasterControl takes its base image from its renderable tool's key,
            // while its mask still uses its own key.
            if ( custom.IsCreativePen && _toolset == WindowEvaluationClass.MasterControl )
            {
              rcPenBase.Fill = (Brush)TryFindResource( GetResourceKeyForPenType( custom.GetRenderableTool( true ).GetResourceKey(), false ) );
            }
            else
            {
              rcPenBase.Fill = (Brush)TryFindResource( GetResourceKeyForPenType( custom.GetResourceKey(), false ) );
            }
            rcPenBase.RenderTransform = null;
            rectPhysicalPenRect.OpacityMask = (Brush)TryFindResource( GetResourceKeyForPenType( custom.GetResourceKey(), true ) );
            // Unlike the Pen and Highlighter branches, only MasterControl hides the overlay here,
            // not LockdownProfile.
            rectPhysicalPenRect.Visibility = _toolset == WindowEvaluationClass.MasterControl ? Visibility.Hidden : Visibility.Visible;
            rectPhysicalPenRect.Fill = custom.IsCreativePen ? _creativePenBrush : new SolidColorBrush( custom.Color );
            // The ring with the creative pen's own brush appears only in the two ActivPrimary
            // toolsets.
            if ( custom.IsCreativePen && ( _toolset == WindowEvaluationClass.ActivPrimary || _toolset == WindowEvaluationClass.ActivPrimaryNoWB ) )
            {
              imageStampExtra.Fill = custom.GetBrushForCreativePen();
              // The clip is a circle built from Width alone, centred at half the width with a
              // radius of half the width; for a width of 30 that is centre (15,15) and radius 15.
              // This relies on UpdateComponentSize giving the image equal width and height.
              imageStampExtra.Clip = new EllipseGeometry( new Point( imageStampExtra.Width / 2, imageStampExtra.Width / 2 ), imageStampExtra.Width / 2, imageStampExtra.Width / 2 );
              imageStampBackground.Visibility = imageStampExtra.Visibility = Visibility.Visible;
            }
          }
          break;
        case ToolType.Stamp:
          {
            StampInkTool stamp = renderableTool as StampInkTool;
            if ( stamp == null )
              break;
            rcPenBase.Fill = (Brush)TryFindResource( "stamp_center" );
            rcPenBase.Visibility = Visibility.Visible;
            // The stamp's image is shown inside the same circular clip as the creative pen ring.
            imageStampExtra.Fill = new ImageBrush( stamp.ImageSource );
            imageStampExtra.Clip = new EllipseGeometry( new Point( imageStampExtra.Width / 2, imageStampExtra.Width / 2 ), imageStampExtra.Width / 2, imageStampExtra.Width / 2 );
            imageStampBackground.Visibility = imageStampExtra.Visibility = Visibility.Visible;
          }
          break;
      }
    }

    // Used to create the inkPreview rect using the correct colour. 
    private void SetInkPreviewProperties( InkTool inkTool, string pathResource )
    {
      // At most one of these casts succeeds, depending on the tool's class.
      CustomInkTool customPen = inkTool as CustomInkTool;
      PolylineInkTool polyTool = inkTool as PolylineInkTool;

      bool isADK = _toolset == WindowEvaluationClass.MasterControl || _toolset == WindowEvaluationClass.LockdownProfile;
      // Outside MasterControl and LockdownProfile, there is no preview for a fully transparent
      // polyline colour (alpha 0) or for a creative pen.
      if ( !isADK )
      {
        //No inkpreview in AI or creative pens
        if ( polyTool != null && polyTool.PenColor.A == 0 || customPen != null && customPen.IsCreativePen )
        { 
          rcInkPreview.Visibility = Visibility.Collapsed;
          return;
        }
      }
      
      var brush = new DrawingBrush();
      if ( isADK )
      {
        // If this resource is missing or is not a DrawingBrush, brush becomes null. The preview
        // then stays collapsed from HideAllLayers.
        brush = TryFindResource( "microsoft_ink_stroke" ) as DrawingBrush;          
      }
      else
      {
        DoubleCollection penDashes = new DoubleCollection();
        // Copies the dash pattern and doubles every odd entry (the gaps), so [2,1,2,1] becomes
        // [2,2,2,2]. Rectangle pens get no dashes.
        if ( polyTool != null && polyTool.DashArray != null && polyTool.PenType != PenTypes.Rectangle )
        {
          int i = 0;
          foreach ( double d in polyTool.DashArray )
          {
            if ( i % 2 == 1 )
            {
              penDashes.Add( d * 2 );
            }
            else
            {
              penDashes.Add( d );
            }
            i++;
          }
        }

        // FindResource throws if InkPreviewMaxWidth is missing, unlike the TryFindResource calls
        // elsewhere.
        double widthDelta = (double)FindResource( "InkPreviewMaxWidth" );
        double pMaxWidth = PEN_WIDTH_THRESHOLD;
        if ( polyTool != null && polyTool.IsHighlighter || customPen != null )
        {
          pMaxWidth = WIDE_PEN_WIDTH_THRESHOLD;
        }

        double strokeThickness = 0;
        // If InkPreviewMaxWidth were 4, a pen of width 3 with a limit of 6 gives 0.75 + 3*4/6 =
        // 2.75, and any width above 6 gives 0.75 + 4 = 4.75.
        double tmpWidth = customPen != null ? customPen.PenWidth : polyTool.PenWidth;
        if ( tmpWidth > pMaxWidth )
        {
          strokeThickness = MIN_PEN_WIDTH + widthDelta;
        }
        else
        {
          strokeThickness = MIN_PEN_WIDTH + ( tmpWidth * widthDelta / pMaxWidth );
        }

        if ( polyTool != null && polyTool.PenType == PenTypes.Rectangle )
        {
          // This clears the markers on the tool object itself, so the cleared markers also reach
          // the brush call below.
          polyTool.MarkerStart = polyTool.MarkerEnd = null;
        }
        
        if ( polyTool != null )
        {
          // Polyline tools pass their opacity, dashes and markers; custom pens pass only colour
          // and thickness.
          brush = CreateBrushForPenProperties( Resources, pathResource, polyTool.PenColor, strokeThickness, polyTool.Opacity, penDashes, polyTool.MarkerStart, polyTool.MarkerEnd );
        }
        else if ( customPen != null )
        {
          brush = CreateBrushForPenProperties( Resources, pathResource, customPen.Color, strokeThickness );
        }
      }

      if ( brush != null )
      {
        rcInkPreview.Visibility = Visibility.Visible;
        rcInkPreview.Fill = brush;
      }
    }

    /// <summary>
    /// Returns uiElement ID or value that will be converted.
    /// </summary>
    public static string GetResourceIDForPenType( string identifier, string penType, string context )
    {
      // Concatenates the parts in order: ("btn", "Pen", "_small") gives "btnPen_small".
      return string.Format( "{0}{1}{2}", identifier, penType, context );
    }

    /// <summary>
    /// Returns uiElement ID or value that will be converted.
    /// </summary>
    /// <param name="penType">string key for the pen type</param>
    public static string GetResourceKeyForPenType( string penType, bool isMask, bool isGenericRepresentative = false )
    {
      // A null, empty or unrecognised pen type gives "pen", or "pen_mask" for a mask. Types marked
      // as brush resources (fancypen unless generic, text, shape) always use the shared
      // "pen_mask". For example, "FancyPen" gives "pen" or "pen_mask", but with
      // isGenericRepresentative it gives "creative" or "creative_mask".
      string baseName = "pen";
      bool isBrushResource = false;
      if ( !string.IsNullOrEmpty( penType ) )
      {
        // Lowercasing with the invariant culture makes the match case-insensitive.
        switch ( penType.ToLowerInvariant() )
        {
          case "fancypen":
            if ( isGenericRepresentative )
            {
              baseName = "creative";
            }
            else
            {
              isBrushResource = true;
            }
            break;
          case "calligraphic":
            baseName = "calligraphy";
            break;
          case "text":
            isBrushResource = true;
            baseName = "text_pen";
            break;
          case "shape":
            isBrushResource = true;
            baseName = "shapes_pen";
            break;
          case "magic":
            baseName = "magic";
            break;
          case "crayon":
            baseName = "crayon";
            break;
          case "brush":
            baseName = "brush";
            break;
          case "highlighter":
            baseName = "highlighter";
            break;
          default:
            break;
        }
      }

      if ( isMask )
      {
        if ( !isBrushResource )
        {
          return baseName + "_mask";
        }
        else
        {
          return "pen_mask";
        }
      }
      else
      {
        return baseName;
      }
    }

    public void SetContext( string context )
    {
      // Turns "small" into "_small" and null or empty into "", so it can be appended directly to
      // resource keys.
      _context = string.IsNullOrEmpty( context ) ? "" : "_" + context;
    }

    private DisplayUtils _displayUtils;
    private ToolbarSize _toolbarSize;

    public void UpdateComponentSize( DisplayUtils dispUtils, ToolbarSize size )
    {
      // Runs on the first call or when the size changes. A repeat call with the same size is
      // ignored, even if dispUtils or the context differ.
      if ( _displayUtils == null || _toolbarSize != size )
      {
        _displayUtils = dispUtils;
        _toolbarSize = size;
        FlowDirection = dispUtils.FlowDirection;
        Width = (double)dispUtils.GetResource( size, "ToolDisplayImageWidth" + _context );
        Height = (double)dispUtils.GetResource( size, "ToolDisplayImageHeight" + _context );
        _defaultPenColor = (Color)dispUtils.GetResource( size, "defaultGrayColor" );
        imageStampBackground.Stroke = (SolidColorBrush)_displayUtils.GetResource( _toolbarSize, "DarkGrayBrush" );
        imageStampBackground.Width = imageStampBackground.Height = (double)dispUtils.GetResource( size, "StampPreviewDiameter" + _context );

        // clip it to the ring
        imageStampExtra.Width = imageStampBackground.Width - ( imageStampExtra.Margin.Left + imageStampExtra.Margin.Right );
        // The inner image is the ring's diameter less its margins, so it sits inside the ring's
        // border.
        imageStampExtra.Height = imageStampBackground.Height - ( imageStampExtra.Margin.Bottom + imageStampExtra.Margin.Top );

        // set the ink preview height
        rcInkPreview.Height = (double)_displayUtils.GetResource( _toolbarSize, "InkPreviewHeight" );
        // Redraws the current tool at the new size, without the change check.
        ApplyPendingToolUpdate();
      }
    }
    #endregion Instance Members

    #region Dependency Properties

    // Using a DependencyProperty as the backing store for InteractionState.  This enables animation, styling, etc.
    public static readonly DependencyProperty InteractionStateProperty =
        DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(CurrentPenDisplay), new UIPropertyMetadata(InteractionState.Hidden, new PropertyChangedCallback(OnInteractionStatePropertyChanged)));

    public InteractionState InteractionState
    {
      get { return (InteractionState)GetValue(InteractionStateProperty); }
      set { SetValue(InteractionStateProperty, value); }
    }

    /// <summary>
    /// Forwards the static property-change callback to the instance whose value changed.
    /// </summary>
    private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as CurrentPenDisplay).OnInteractionStateChanged(args);
    }

    private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
    {
    }

    #endregion

    #region Static methods

    private static Brush _creativePenBrush = null;
    /// <summary>
    /// Builds a diagonal gradient from the top left to the bottom right: solid red up to 0.3,
    /// yellow and green in the middle, and solid blue from 0.6.
    /// </summary>
    static CurrentPenDisplay()
    {
      _creativePenBrush = new LinearGradientBrush( new GradientStopCollection()
        {
          new GradientStop( Colors.Red, 0.0d ),
          new GradientStop( Colors.Red, 0.3d ),
          new GradientStop( Colors.Yellow, 0.4d ),
          new GradientStop( Colors.Green, 0.5d ),
          new GradientStop( Colors.Blue, 0.6d ),
          new GradientStop( Colors.Blue, 1.0d )
        }, new Point( 0, 0 ), new Point( 1, 1 ) );

      // A frozen brush is read-only and can be shared by every instance and across threads.
      if ( _creativePenBrush.CanFreeze )
        _creativePenBrush.Freeze();
    }

    /// <summary>
    /// Draws the line geometry from pathResource with the given pen, then adds optional start and
    /// end cap shapes. Each cap is rotated to the line's direction and moved to the line's end. The
    /// brush is stretched Uniform, so the drawing scales to fit the rectangle without distortion.
    /// </summary>
    internal static DrawingBrush CreateBrushForPenProperties( ResourceDictionary dict, string pathResource, Color penColor, double strokeThickness, double opacity = 1.0d, IEnumerable<double> dashArray = null, string startMarker = null, string endMarker = null )
    {
      var brush = new DrawingBrush();

      var group = new DrawingGroup();
      var pen = new Pen( new SolidColorBrush( penColor ), strokeThickness );
      brush.Opacity = opacity;

      // The cap pen is cloned before the dash settings are applied, so caps are outlined solid.
      // The line drawing holds the same pen object, so the dash settings set after it is built
      // still apply to the line.
      Pen capPen = pen.Clone();
      PathGeometry lineGeometry = GetLineGeometry( dict, pathResource );
      var lineDrawing = new GeometryDrawing( null, pen, lineGeometry );
      pen.DashCap = PenLineCap.Round;
      if ( dashArray != null )
      {
        pen.DashStyle = new DashStyle( dashArray, 0 );
      }

      group.Children.Add( lineDrawing );

      if ( !string.IsNullOrEmpty( startMarker ) )
      {
        Point nextPoint, point;
        lineGeometry.GetPointAtFractionLength( 0.01, out nextPoint, out point );
        // GetPointAtFractionLength returns the point first and then the tangent, so here the angle
        // comes from the tangent at 1% along the line. The added 360 degrees leaves that angle
        // unchanged, and the cap is translated to the point at fraction 0. For a left-to-right
        // horizontal line, the tangent (1,0) gives 360, which is 0 degrees.
        double angle = Math.Atan2( point.Y, point.X ) * 180 / Math.PI + 180 + 180;

        TransformGroup transforms = new TransformGroup();
        transforms.Children.Add( new RotateTransform( angle ) );

        lineGeometry.GetPointAtFractionLength( 0.0d, out nextPoint, out point );
        transforms.Children.Add( new TranslateTransform( nextPoint.X, nextPoint.Y ) );

        DrawingGroup capGroup = new DrawingGroup();
        capGroup.Transform = transforms;

        var lineCap = new GeometryDrawing( new SolidColorBrush( penColor ), capPen, GetCapGeometry( dict, startMarker ) );
        capGroup.Children.Add( lineCap );

        group.Children.Add( capGroup );
      }

      if ( !string.IsNullOrEmpty( endMarker ) )
      {
        Point nextPoint, point;
        lineGeometry.GetPointAtFractionLength( 0.99, out nextPoint, out point );
        // The end cap uses the tangent at 99% plus 180 degrees; the same horizontal line gives 180
        // degrees, and the cap is moved to the point at fraction 1.
        double angle = Math.Atan2( point.Y, point.X ) * 180 / Math.PI + 180;

        TransformGroup capTransform = new TransformGroup();
        capTransform.Children.Add( new RotateTransform( angle ) );

        lineGeometry.GetPointAtFractionLength( 1.0d, out nextPoint, out point );
        capTransform.Children.Add( new TranslateTransform( nextPoint.X, nextPoint.Y ) );

        DrawingGroup capGroup = new DrawingGroup();
        capGroup.Transform = capTransform;

        var lineCap = new GeometryDrawing( new SolidColorBrush( penColor ), capPen, GetCapGeometry( dict, endMarker ) );
        capGroup.Children.Add( lineCap );

        group.Children.Add( capGroup );
      }

      brush.Drawing = group;
      brush.Stretch = System.Windows.Media.Stretch.Uniform;
      return brush;
    }

    /// <summary>
    /// Picks the cap shape by substring of the marker name, with the first match winning in the
    /// order Arrow, Square, Circle, Diamond. It returns null when dict is null, nothing matches, or
    /// the resource is not a string.
    /// </summary>
    internal static System.Windows.Media.Geometry GetCapGeometry( ResourceDictionary dict, String url )
    {
      string cap = null;

      if ( dict != null )
      {
        if ( url.Contains( "Arrow" ) && dict.Contains( "InkPreviewCapTriangle" ) )
        {
          cap = dict["InkPreviewCapTriangle"] as string;
        }
        else if ( url.Contains( "Square" ) && dict.Contains( "InkPreviewCapSquare" ) )
        {
          cap = dict["InkPreviewCapSquare"] as string;
        }
        else if ( url.Contains( "Circle" ) && dict.Contains( "InkPreviewCapCircle" ) )
        {
          cap = dict["InkPreviewCapCircle"] as string;
        }
        else if ( url.Contains( "Diamond" ) && dict.Contains( "InkPreviewCapDiamond" ) )
        {
          cap = dict["InkPreviewCapDiamond"] as string;
        }
      }

      if ( cap != null )
      {
        return System.Windows.Media.Geometry.Parse( cap );
      }

      return null;
    }

    /// <summary>
    /// Wraps the parsed geometry in a PathGeometry so that GetPointAtFractionLength can be used on
    /// it. It returns null when the key is missing or its value is not a string.
    /// </summary>
    internal static System.Windows.Media.PathGeometry GetLineGeometry( ResourceDictionary dict, string resource )
    {
      if ( dict.Contains( resource ) )
      {
        String path = dict[resource] as string;
        if ( path != null )
        {
          var pathGeometry = new System.Windows.Media.PathGeometry();
          pathGeometry.AddGeometry( System.Windows.Media.Geometry.Parse( path ) );
          return pathGeometry;
        }
      }
      return null;
    }


    #endregion
  }
}
