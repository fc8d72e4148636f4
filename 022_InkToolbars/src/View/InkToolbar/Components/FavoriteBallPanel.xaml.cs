/*
 * A panel that places favorite tool buttons along a half circle, headed by one shortcut ball, and
 * animates its radius to show or hide. LayoutFavorites rebuilds the children from
 * FavoriteToolsManager when favorites update, when FirstBallIsSelection changes and when the panel
 * is resized. ArrangeOverride positions the children from the Radius dependency property. Show and
 * Hide animate Radius between 0 and _normalRadius, and _showing keeps the last public request so
 * that SetCurrentToolset can hide or re-show the panel for locked toolsets. ButtonPressed turns
 * each click into a ToolChanged or InkToTextSelected event or a window call, then logs an
 * analytics event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InkToolbars.Model;
using InkToolbars.Model.Favorites;
using InkToolbars.Model.ToolsetConfig;
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;
using UTAPI;
using UTEnum;

namespace InkToolbars.View.InkToolbar.Components
{
    internal class FavoriteBallPanel : Panel
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for panel radius
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(FavoriteBallPanel),
          new FrameworkPropertyMetadata(default(double), new PropertyChangedCallback(OnRadiusPropertyChanged)));

        #endregion Dependency Properties

        #region Fields (13)
		/// <summary>
		/// Caps the favorite balls at MAX_FAVORITE_BALLS - 1 = 4, so with the shortcut ball there
		/// are five positions. ArrangeOverride uses the same value to space them pi/4 apart.
		/// </summary>
		private static int MAX_FAVORITE_BALLS = 5;
        
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private InkTool _currentTool;
        
        /// <summary>
        /// Set only by the public Show and Hide. The internal variants read this flag but never
        /// change it.
        /// </summary>
        private bool _showing = false;
        /// <summary>
        /// Each storyboard is non-null only while its animation runs. It is cleared on Completed,
        /// or when the opposite animation starts.
        /// </summary>
        private Storyboard _shrinkStory = null;
        private Storyboard _expandStory = null;
        
        private WindowEvaluationClass _toolSet = WindowEvaluationClass.Unknown;
        /// <summary>
        /// This is the expanded radius that Show animates to. It keeps 49 until UpdateComponentSize
        /// computes it.
        /// </summary>
        private double _normalRadius = 49;
        
        private ToolbarType _toolbarType;
        
        private IOverlayHelper _helper = null;
        
        /// <summary>
        /// Holds the pointer id most recently reported by any ball; it is stamped into the
        /// tool-change XML.
        /// </summary>
        private int _currentPointerId;
        
        private bool _firstBallIsSelection;
		
		#endregion Fields

		#region Delegates and Events (2)

		#region Events (2) 

        /// <summary>
        /// Used to notify we need to set a new tool
        /// </summary>
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;

        /// <summary>
        /// Used to notify we need to initiate ink to text onscreen
        /// </summary>
        public event InkToTextSelectedHandler InkToTextSelected;

        #endregion Events 

		#endregion Delegates and Events

		#region Constructors (1)

        public FavoriteBallPanel()
        {
            ResourceDictionary res = XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/wheel_images.xaml");
            if (res != null)
            {
                this.Resources.MergedDictionaries.Add(res);
            }
            
            Radius = _normalRadius;
            
            BallsOnRight = false;
            
            // A subscription is made here, and Loaded removes it before adding it again, so at
            // most one subscription of this handler exists. Unloaded removes it.
            FavoriteToolsManager.GetInstance(null, false).FavoritesUpdated += new EventHandler(FavoriteBallPanel_FavoritesUpdated);
            Loaded += FavoriteBallPanel_Loaded;
            Unloaded += FavoriteBallPanel_Unloaded;
            
            Visibility = Visibility.Visible;
        }

		#endregion Constructors

		#region Properties (3)

        private bool BallsOnRight { get; set; }

        /// <summary>
        /// The radius of the <see cref="FavoriteBallPanel"/>
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        #region Public

        public ToolbarType ToolbarType
        {
            get { return _toolbarType; }

            set { _toolbarType = value; }
        }

        #endregion Public
		
		#endregion Properties

		#region Methods (22)

		#region Public (4) 

        
        /// <summary>
        /// Only acts while a show has been requested. It calls the internal Show and Hide, which
        /// leave _showing set, so a later switch back from CTLocked or MST re-expands the panel.
        /// </summary>
        public void SetCurrentToolset(WindowEvaluationClass evaluationClass)
        {
            _toolSet = evaluationClass;
            
            if (_showing)
            {
                if (_toolSet == WindowEvaluationClass.CTLocked || _toolSet == WindowEvaluationClass.MST)
                {
                    Hide(true);
                }
                else
                {
                    Show(true);
                }
            }
        }
        
        
        private void FavoriteBallPanel_FavoritesUpdated(object sender, EventArgs e)
        {
            // The rebuild is queued on the panel's dispatcher instead of running inline. Several
            // changes in a row therefore each queue their own LayoutFavorites(false).
            this.Dispatcher.BeginInvoke(new Action<bool>(LayoutFavorites), new object[]{false});
        }

        private void FavoriteBallPanel_Loaded(object sender, RoutedEventArgs e)
        {
            FavoriteToolsManager.GetInstance(null, false).FavoritesUpdated -= FavoriteBallPanel_FavoritesUpdated;
            FavoriteToolsManager.GetInstance(null, false).FavoritesUpdated += FavoriteBallPanel_FavoritesUpdated;
            // Runs the first layout once the panel is loaded.
            FavoriteBallPanel_FavoritesUpdated(null, null);
        }

        private void FavoriteBallPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            FavoriteToolsManager.GetInstance(null, false).FavoritesUpdated -= FavoriteBallPanel_FavoritesUpdated;
        }

        /// <summary>
        /// The first ball on the panel is selection when in generic with no ink tray.
        /// </summary>
        public bool FirstBallIsSelection
        {
            set
            {
                // Equal values do nothing; a change queues a full rebuild so the shortcut ball
                // moves and swaps its image.
                if (_firstBallIsSelection != value)
                {
                    _firstBallIsSelection = value;
                    
                    FavoriteBallPanel_FavoritesUpdated(null, null);
                }
            }
        }

        private string GetFirstImageSource()
        {
            if(!_firstBallIsSelection)
            {
                return "wheel_favorite_red";
            }
            else
            {
                return "wheel_cursor_red";
            }
        }
		
        #endregion Public

        #region Private (7) 

        /// <summary>
        /// Add a favorite panel shortcut ball. 
        /// </summary>
        private void AddFavoritePanelShortcut()
        {
            CircleImageButton btn = new CircleImageButton();
            
            // TryFindResource can find the merged wheel_images dictionary; if the key is missing
            // the fill is null.
            btn.NormalRect.Fill = (Brush)TryFindResource(GetFirstImageSource());
            
            // The size is read from _dispUtils once UpdateComponentSize has set it.
            if (_dispUtils != null)
            {
                // The shortcut image is 80% of the favorite size, the same ratio
                // FavoriteBallButton uses for its pen display.
                double actualWidth = (double)_dispUtils.GetResource(_size, "tbItemFavorites_Size") * .8;
                
                btn.NormalRect.Width = actualWidth;
                btn.NormalRect.Height = actualWidth;
            }
            
            btn.Pressed += ButtonPressed;
            btn.PointerIDReceived += Btn_PointerIDReceived;
            
            if (_dispUtils != null)
            {
                btn.UpdateComponentSize(_dispUtils, this._size);
            }
            
            Children.Add(btn);
        }

        void Btn_PointerIDReceived(int pointerId)
        {
            _currentPointerId = pointerId;
        }

        /// <summary>
        /// For example, with six non-null favorites and the flag off, the shortcut is added just
        /// before favorite 0, favorites 0 to 3 follow, and the loop stops once ballIndex reaches 4,
        /// giving five children. If the flag is off and there is no non-null favorite, there are no
        /// children at all.
        /// </summary>
        private void LayoutFavorites(bool layoutOnly)
        {
            Children.Clear();
            
            int ballIndex = 0;
            //layout the user's current favorite tools on the balls
            var balls = FavoriteToolsManager.GetInstance(null, false).GetFavorites();
            
            if (_firstBallIsSelection)
            {
                AddFavoritePanelShortcut();
            }
            
            foreach (InkTool tool in balls)
            {
                // Null entries are skipped without using up an index or a position.
                if (tool == null) continue;

                if (ballIndex == 0 && !_firstBallIsSelection)
                {
                    AddFavoritePanelShortcut();
                }
                
                // Each button gets a clone, not the manager's instance.
                AddFavoriteBall(ballIndex, tool.Clone());
                
                ballIndex += 1;
                
                if (ballIndex >= MAX_FAVORITE_BALLS - 1)
                {
                    //if the very last one
                    break;
                }
            }
            
            // Newly built buttons start unchecked, so the current tool is highlighted again here.
            if (_currentTool != null)
            {
                HighlightCorrectButton(_currentTool);
            }
            
            UpdateLayout();
            
        }
		
        private void AddFavoriteBall(int index, InkTool tool)
        {
            var btn = new FavoriteBallButton(index, tool);
            
            btn.Pressed += ButtonPressed;
            btn.PointerIDReceived += Btn_PointerIDReceived;
            Children.Add(btn);

            if (_dispUtils != null)
            {
                btn.UpdateComponentSize(_dispUtils, this._size);
            }
        }

        /// <summary>
        /// This changes only _normalRadius, not Radius. The new size shows after the next Show
        /// animation, while MeasureOverride already uses it.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            _dispUtils = dispUtils;
            _size = size;
            
            // determine radius
            // = central ball size + gap
            double centerBallRadius = (double)dispUtils.GetResource(size, "doublePuppyCentralCircleRadius");
            // For example, a radius resource of 30 with a factor of 1.5 gives 45, and a footer
            // image height of 20 makes _normalRadius 65. Because gap is 0, the (1 + gap) term has
            // no effect.
            centerBallRadius = dispUtils.GetSizeFactor(size) * centerBallRadius;

            // add fav ball size
            double favDimension = (double)dispUtils.GetResource(size, "ToolDisplayImageHeight_Footer");
            
            // add a gap
            double gap = 0;

            _normalRadius = centerBallRadius * (1 + gap) + favDimension;

            LayoutFavorites(false);
            
            UpdateLayout();
        }
		
        /// <summary>
        /// Every child is assumed to be the size of the first. With a radius of 65 and a first
        /// child 46 wide, the desired size is a 176 by 176 square. With no children, Size.Empty is
        /// returned.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (InternalChildren.Count == 0)
            {
                return Size.Empty;
            }
            
            UIElement firstChild = InternalChildren[0];
            
            firstChild.Measure(availableSize);
            
            // desired width is twice the radius plus the width of the first child
            double desiredWidth = 2 * _normalRadius + firstChild.DesiredSize.Width;
            return new Size(desiredWidth, desiredWidth);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double halfWidth = finalSize.Width / 2;
            double halfHeight = finalSize.Height / 2;

            // Angles start at pi/2, which is straight up, and step down by pi/4. Five children sit
            // at 90, 45, 0, -45 and -90 degrees, forming a half circle from top to bottom.
            double start = Math.PI / 2;

            double increment = (Math.PI) / (MAX_FAVORITE_BALLS - 1);

            double circleR = Radius;

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement element = InternalChildren[i];

                // For example, at i = 2 the angle is 0, so centerX equals the radius and the ball
                // sits level with the centre, one radius out. At i = 0 it sits directly above the
                // centre.
                double centerX = circleR * Math.Cos(start - i * increment);
                
                double x = halfWidth;
                // With BallsOnRight false the offset is subtracted, so the arc bulges to the left
                // of the centre.
                if (BallsOnRight)
                {
                    x += centerX;
                }
                else
                {
                    x -= centerX;
                }
                
                double y = halfHeight - circleR * Math.Sin(start - i * increment);

                // Each child is measured against the full size before its DesiredSize is read, and
                // is then centred on its arc point.
                element.Measure(finalSize);
                double width = element.DesiredSize.Width;
                double height = element.DesiredSize.Height;

                Rect rPos = new Rect(new Point(x - width / 2, y - height / 2),
                                new Point(x + width / 2, y + height / 2));

                element.Arrange(rPos);
            }

            return finalSize;
        }

        #region Events

        // Methods (2) 
        
        private void ButtonPressed(object sender, EventArgs e)
        {
            // Special tools are forced to checked, while any other favorite unchecks every ball,
            // including the one just pressed.
            if (sender is FavoriteBallButton)
	        {
		        FavoriteBallButton btn = sender as FavoriteBallButton;
		        
		        //special treatment for favorite tool buttons
		        if (btn.InkTool is FavoriteSpecialTool)
                {
                    //Special tool, do not change the selection state
                    //selection state changed by ToolSelectionService AFTER this tool is return to MST
                    btn.IsChecked = true;
                }
                else
                {
                    UnselectButtons();
                }
	        }
	        
	        var win = Window.GetWindow(this);
	        // Stays true except for ink to text, where the window is not told the panel is hiding.
	        bool PanelHiding = true;
	        
	        // Texts for setting-up analytics
	        String objectClickedText = "";
	        
	        //Unselect all buttons, highlight only the toolbox button
	        if (sender is CircleImageButton) //selection ball
	        {
                // In selection mode the shortcut sends "<no_tool/>" as the tool XML. Otherwise it
                // hides the arc and asks an IdleToolbarWindow to open the favorite panel.
                if (_firstBallIsSelection)
                {
                    if (ToolChanged != null)
                    {
                        ToolChanged(null, "<no_tool/>");
                    }
                    objectClickedText = "Selection";
                }
                else
                {
                    Hide(); //hide the favorites bar and show the panel
                    
                    if (win is IdleToolbarWindow)
                    {
                        (win as IdleToolbarWindow).ShowFavoritePanel();
                    }
                    
                    objectClickedText = "Favourites Panel";
                }
	        }
	        //user selects a favorite tool
	        else if (sender is FavoriteBallButton)
	        {
                // All favorite handling, including ink to text and special-tool launches, runs
                // only while ToolChanged has a subscriber.
                if (ToolChanged != null)
                {
                    FavoriteBallButton btn = sender as FavoriteBallButton;
                
                    if (btn.InkTool is FavoriteSpecialTool)
                    {
                        FavoriteSpecialTool tool = btn.InkTool as FavoriteSpecialTool;
                    
                        if (tool.SpecialTooType == FavoriteSpecialToolType.InkToText)
                        {
                            if (InkToTextSelected != null)
                            {
                                InkToTextSelected(sender as FavoriteBallButton);
                            }
                            
                            PanelHiding = false;
                        }
                        else
                        {
                            // When no helper has been set through SetHelper, a null connector is
                            // passed.
                            ToolLaunchUtils.LaunchSpecialTool(this, tool.SpecialTooType, _helper != null ? _helper.GetSBSDKConnector() : null);
                        }
                        
                        btn.IsChecked = true;
                    }
                    else
                    {
                        // The button's creation XML is stamped with the last pointer id before it
                        // is sent.
                        string xml = ToolChangeXMLUtilities.SetToolMetaDataSource(btn.ToolChangeXML, _currentPointerId);
			            ToolChanged(null, xml);
			            
			            objectClickedText = "Tool";
                    }
                    
                }
	        }
	        
	        
	        if (win is IdleToolbarWindow && PanelHiding)
	        {
	            (win as IdleToolbarWindow).PanelHiding();
	        }
        	
        	 // Gets called when user releases mouse inside this control
        	Event buttonReleased = new Event(UTEnum.Events.FAVOURITE_BUTTON_CLICK, Methods.MOUSE);
        	// The click type is "Selection", "Favourites Panel" or "Tool". It stays empty for
        	// special-tool balls and for presses made while ToolChanged has no subscriber.
        	buttonReleased.push(Params.FAVOURITE_FAVOURITES_OBJECT_CLICK_TYPE, objectClickedText);

        	buttonReleased.log();
        }
        
        private void UnselectButtons()
        {
            foreach (ToggleButton item in Children)
            {
                if (item is FavoriteBallButton)
                {
                    (item as FavoriteBallButton).IsChecked = false;
                }
                else if (item is CircleImageButton)
                {
                    (item as CircleImageButton).IsChecked = false;
                }
            }
        }
        
        #endregion Events

        #region Private (6) 
        
        /// <summary>
        /// Only FavoriteBallButton children are compared; the shortcut ball's state is untouched.
        /// The one-argument call uses the Equals overload.
        /// </summary>
        private void HighlightCorrectButton(InkTool tool)
        {
            foreach (ToggleButton button in Children)
            {
                if (button is FavoriteBallButton)
                {

                    (button as FavoriteBallButton).CheckOnMatch(tool);
                }
            }
        }
        
        private void SendToolChange(FavoriteBallButton button)
        {
            if (ToolChanged != null)
            {
                ToolChanged(null, button.ToolChangeXML);
            }
        }

        /// <summary>
        /// A public hide also clears the show request, so toolset changes will not re-show the
        /// panel.
        /// </summary>
        public void Hide()
        {
            Hide(false);
        }

        /// <summary>
        /// Cancels a running expand, then starts a shrink unless one is already running or Radius
        /// is already 0. Visibility is not changed here.
        /// </summary>
        private void Hide(bool fromInternal)
        {
            if (!fromInternal)
            {
                _showing = false;
            }
            
            if (Visibility != Visibility.Hidden) //we need to be storyboarded to hidden
            {
                if (_expandStory != null)
                {
                    _expandStory.Remove();
                    _expandStory = null;
                }
                
                if (_shrinkStory == null && Radius != 0)
                {
                    DoubleAnimation shrink = new DoubleAnimation(Radius, 
                                                                    0, 
                                                                    new Duration(new TimeSpan(0, 0, 0, 0, 200)));

                    // Stop plus the base value set below means the property settles at 0 when the
                    // animation ends, instead of snapping back.
                    shrink.FillBehavior = FillBehavior.Stop;
                    
                    shrink.Completed += delegate(object sender, EventArgs eArgs)
                    {
                        _shrinkStory = null;
                    };

                    _shrinkStory = new Storyboard();
                    _shrinkStory.Children.Add(shrink);
                    Storyboard.SetTargetName(shrink, this.Name);
                    Storyboard.SetTargetProperty(shrink, new PropertyPath(RadiusProperty));

                    // The base value is set before Begin, so the target is in place while the 200
                    // ms animation covers it.
                    Radius = 0;
                    
                    _shrinkStory.Begin(this);
                }
            }
        }

        

        /// <summary>
        /// Each change to Radius, including every animation frame, re-arranges the balls along the
        /// new arc.
        /// </summary>
        private static void OnRadiusPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as FavoriteBallPanel).InvalidateArrange();
        }

        /// <summary>
        /// Turns the arc away from the nearer screen edge. For example, on a display at left 0 and
        /// width 1920, a centre beyond 1440 puts the balls on the left and a centre below 480 puts
        /// them on the right; in between the current side is kept.
        /// </summary>
        private void DecideWhichSideToShow()
        {
            //use the center of the panel to determine which display this window is on
            var win = Window.GetWindow(this);
            
            // Nothing happens until the panel is inside a loaded window.
            if (win == null || !win.IsLoaded) return;
            
            // The panel centre is translated into window coordinates, then offset by the window
            // position to give screen coordinates.
            Point mid = this.TranslatePoint(new Point(this.ActualWidth / 2, this.ActualHeight / 2), win);
            
            mid = new Point(win.Left + mid.X, win.Top + mid.Y);
            
            Rect target = DisplayMapper.GetDisplayRectFromPointWPF(mid);
            
            bool showingOnRight = BallsOnRight;
            
            if (mid.X > target.Left + target.Width * .75)
            {
                showingOnRight = false;
            }
            
            if (mid.X < target.Left + target.Width * .25)
            {
                showingOnRight = true;
            }
            
            
            if (showingOnRight != BallsOnRight)
            {
                BallsOnRight = showingOnRight;
                InvalidateArrange();
            }
        }
        
        #endregion Private

		#region Public (4) 

        public void Show()
        {
            Show(false);
        }
        
        /// <summary>
        /// A public call records the request and stops for CTLocked or MST. An internal call
        /// proceeds only if a public show is pending.
        /// </summary>
        private void Show(bool fromInternal)
        {
            if (!fromInternal)
            {
                _showing = true;
                
                if (_toolSet == WindowEvaluationClass.CTLocked || _toolSet == WindowEvaluationClass.MST)
                {
                    return;
                }
            }
            else
	        {
		        if (!_showing)
		        {
			        return;
		        }
	        }
            
            
            if (_shrinkStory != null)
            {
                _shrinkStory.Remove();
                _shrinkStory = null;
            }

            DecideWhichSideToShow();
            
            // Runs only when no expand is in progress and the radius is not already expanded. It
            // animates from the current Radius, which is 0 after a finished shrink.
            if (_expandStory == null && Radius != _normalRadius)
            {
                Visibility = Visibility.Visible;
                
                DoubleAnimation expand = new DoubleAnimation(Radius, 
                                                _normalRadius, 
                                                new Duration(new TimeSpan(0, 0, 0, 0, 200)));

                expand.FillBehavior = FillBehavior.Stop;
                
                expand.Completed += delegate(object sender, EventArgs eArgs)
                {
                    _expandStory = null;
                };

                _expandStory = new Storyboard();
                _expandStory.Children.Add(expand);
                Storyboard.SetTargetName(expand, this.Name);
                Storyboard.SetTargetProperty(expand, new PropertyPath(RadiusProperty));
                
                Radius = _normalRadius;

                _expandStory.Begin(this);
            }
        }

        internal void SetCurrentTool(bool hasPenTrayOrTouchRecognition, InkTool tool)
        {
            // A null tool is treated as a selection tool.
            _currentTool = tool ?? new SelectionTool();

            //update shortcut button
            if (_toolbarType == ToolbarType.Generic
                                && hasPenTrayOrTouchRecognition
                                && _firstBallIsSelection)
            {
                FirstBallIsSelection = false;
            }

            //update shortcut button
            if (_toolbarType == ToolbarType.Finger
                || _toolbarType == ToolbarType.Generic && hasPenTrayOrTouchRecognition == false)
            {
                if (_currentTool.ToolType == ToolType.Select)
                {
                    FirstBallIsSelection = false;
                }
                else
                {
                    FirstBallIsSelection = true;
                }
            }
			// This highlights the current children at once. A rebuild queued by a
			// FirstBallIsSelection change highlights again using _currentTool.
			HighlightCorrectButton(_currentTool);
        }
        
        internal void SetHelper(IOverlayHelper helper)
        {
            // The helper supplies the connector passed to special-tool launches.
            _helper = helper;
        }
		
		#endregion Public 
		
		#endregion Private 
		
		#endregion Methods
    }
}
