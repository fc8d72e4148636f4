/*
 * Shows a one-time welcome window with four tip videos, centered on the first connected board. The
 * static CheckToShowSplash decides whether to show it, using the session flag, corporate install,
 * stored version setting and OS. It then copies the embedded media to a per-version folder through
 * LoadMediaResources, creates the single instance, sizes it with UpdateComponentSize and places it
 * with Show(Rect). Each tip falls back to a placeholder image when its video is missing or fails,
 * and clips hand off to one another through MediaEnded under _loopCounter and firstPlayForVideo.
 * The statics _syncObject, _instance and _shownThisSession are shared by all callers; Shutdown
 * nulls _syncObject, after which the splash can never be shown again.
 */
using System;
using RalsaTra;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.Dialogs;
using DraveZo;
using DraleRix;
using VelleVioWindowTracker;
using UTAPI;
using UTEnum;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using RoutedCommand = System.Windows.Input.RoutedCommand;
using Size = System.Windows.Size;

namespace InkToolbars.View.Splash
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window, ISizingComponent
    {
        /// <summary>
        /// Unscaled size read from resources in UpdateComponentSize; Show(Rect) compares
        /// _baseHeight with the target rectangle, and a value of zero turns scaling off.
        /// </summary>
        double _baseWidth = 0;
        double _baseHeight = 0;

        /// <summary>
        /// Saved as the "SplashVersion" setting when Done is clicked; CheckToShowSplash shows the
        /// splash only while the stored value is lower, so raising this number shows it once more
        /// to every user.
        /// </summary>
        const Int32 SplashScreenVersion = 1;
        /// <summary>
        /// Counts hand-offs from one clip to the next; once it reaches 8, AdvanceToNextVideo stops
        /// starting clips and leaves the play button showing. Nothing shown here resets it.
        /// </summary>
        private Int32 _loopCounter;
        /// <summary>
        /// True means the clip that just ended replays itself once; false means playback moves to
        /// the next clip. Because it flips on every end, each clip plays twice before the chain
        /// advances.
        /// </summary>
        private Boolean firstPlayForVideo = true;
        // Overlay helper object
        private IOverlayHelper _helper = null;
        /// <summary>
        /// Created in Window_Loaded only when a helper exists; it reports board contacts so the
        /// window can take the foreground.
        /// </summary>
        private BoardAwareConsumer _consumer = null;

        /// <summary>
        /// Guards creation of _instance. Shutdown sets it to null, and CheckToShowSplash treats
        /// null as "never show again".
        /// </summary>
        private static Object _syncObject = new Object();
        private static SplashWindow _instance = null;
        /// <summary>
        /// Display that held the window's top-left corner when it was shown; it stays null if the
        /// splash never showed or showing threw before the mapping.
        /// </summary>
        private static String _displayId = null;
        /// <summary>
        /// Set once a show has been attempted, even one that threw, so later calls in the same
        /// process return false unless overrideSettings is true.
        /// </summary>
        private static Boolean _shownThisSession = false;

        #region Construction

        /// <summary>
        /// The helper is kept for CheckForPenTrayBoard and Window_Loaded. A null helper is allowed:
        /// it skips contact monitoring and makes the pen tray check report false.
        /// </summary>
        public SplashWindow( IOverlayHelper helper ) {
            // Save overlay helper object
            _helper = helper;
            InitializeComponent();

            // See if there is a different font that should be used for this language
            FontFamily family = LocalizationUtils.GetInstance().GetProperFontFamily(false);
            // The XAML font is replaced only when localization supplies a font; otherwise the
            // inherited font stays.
            if (family != null) {
                FontFamily = family;
            }
        }

        #endregion

        #region ISizingComponent

        /// <summary>
        /// Updates the size of the component element.
        /// Resizes and possibly repositions the component element if appropriate.
        /// </summary>
        /// <param name="dispUtils">Resource dictionary provider.</param>
        /// <param name="size">Resource dictionary size selector.</param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size) {
            // The size argument is overwritten, so NORMAL resources are always used whatever
            // toolbar size is passed in. Fitting to the screen is left to the downscale in
            // Show(Rect).
            size = ToolbarSize.NORMAL;
            // Resources are unboxed directly, so a missing or wrong-typed value throws here;
            // CheckToShowSplash catches and logs that.
            _baseWidth = (double)dispUtils.GetResource(size, "doubleSplashScreenWidth");
            _baseHeight = (double)dispUtils.GetResource(size, "doubleSplashScreenHeight");

            grid.FlowDirection = dispUtils.FlowDirection;

            marginLeft.Width = new GridLength((double)dispUtils.GetResource(size, "doubleSplashScreenLeftRightMargin"));
            marginRight.Width = new GridLength((double)dispUtils.GetResource(size, "doubleSplashScreenLeftRightMargin"));
            marginTop.Height = new GridLength((double)dispUtils.GetResource(size, "doubleSplashScreenTopMargin"));
            marginBottom.Height = new GridLength((double)dispUtils.GetResource(size, "doubleSplashScreenBottomMargin"));

            tbTitle.Text = StringConstants.STR_SPLASH_TITLE;
            tbTitle.Style = (Style)dispUtils.GetResource(size, "DialogTitleStyle");
            tbTitle.FontSize = (double)dispUtils.GetResource(size, "doubleSplashTitleFontSize");

            double cornerSize = (double)dispUtils.GetResource(size, "doubleCornerButtonSize");
            btnHelp.NormalImageSource = (ImageSource)dispUtils.GetResource(size, "imgHelpButton");
            btnHelp.Width = cornerSize;
            btnHelp.Height = cornerSize;
            btnHelp.Cursor = Cursors.Hand;

            // The subtitle wording depends on whether any attached board reports a pen tray.
            tbSubTitle.Text = CheckForPenTrayBoard() ? StringConstants.STR_SPLASH_SUBTITLE_TRAY : StringConstants.STR_SPLASH_SUBTITLE_NO_TRAY;
            tbSubTitle.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
            tbSubTitle.FontSize = (double)dispUtils.GetResource(size, "doubleSplashLabelFontSize");
            tbSubTitle.Margin = (Thickness)dispUtils.GetResource(size, "marginSubTitleMargin");

            double videoWidth = (double)dispUtils.GetResource(size, "doubleVideoTipWidth");
            double videoHeight = (double)dispUtils.GetResource(size, "doubleVideoTipHeight");

            tbTipLabel1.Text = StringConstants.STR_SPLASH_TIP1_LABEL;
            tbTipLabel1.Width = videoWidth;
            tbTipLabel1.Style = (Style)dispUtils.GetResource(size, "VideoTipsLabelTextStyle");
            tbTipLabel1.Margin = (Thickness)dispUtils.GetResource(size, "marginVideoTipMargin");

            tbTipLabel2.Text = StringConstants.STR_SPLASH_TIP2_LABEL;
            tbTipLabel2.Style = (Style)dispUtils.GetResource(size, "VideoTipsLabelTextStyle");
            tbTipLabel2.Width = videoWidth;
            tbTipLabel2.Margin = (Thickness)dispUtils.GetResource(size, "marginVideoTipMargin");

            tbTipLabel3.Text = StringConstants.STR_SPLASH_TIP3_LABEL;
            tbTipLabel3.Style = (Style)dispUtils.GetResource(size, "VideoTipsLabelTextStyle");
            tbTipLabel3.Width = videoWidth;
            tbTipLabel3.Margin = (Thickness)dispUtils.GetResource(size, "marginVideoTipMargin");

            tbTipLabel4.Text = StringConstants.STR_SPLASH_TIP4_LABEL;
            tbTipLabel4.Style = (Style)dispUtils.GetResource(size, "VideoTipsLabelTextStyle");
            tbTipLabel4.Width = videoWidth;
            tbTipLabel4.Margin = (Thickness)dispUtils.GetResource(size, "marginVideoTipMargin");

            tbClickHelp.Text = StringConstants.STR_SPLASH_SHOW_AGAIN_TIP;
            tbClickHelp.Style = (Style)dispUtils.GetResource(size, "VideoTipsLabelTextStyle");

            tbLearnMore.Text = StringConstants.STR_SPLASH_LEARN_MORE;
            tbLearnMore.Style = (Style)dispUtils.GetResource(size, "NormalButtonTextStyle");
            btnLearnMore.Style = (Style)dispUtils.GetResource(size, "GreyButtonStyle");

            tbDone.Text = StringConstants.STR_SPLASH_DONE;
            tbDone.Style = (Style)dispUtils.GetResource(size, "ActiveButtonTextStyle");
            btnDone.Style = (Style)dispUtils.GetResource(size, "BlueButtonStyle");

            btnLearnMore.Cursor = Cursors.Hand;
            btnDone.Cursor = Cursors.Hand;
            // Caps the button row relative to the video width; for example, 320-wide videos give
            // 2×320+30 = 670.
            buttonRowGrid.MaxWidth = 2 * videoWidth + 30;

            //See if any placeholder images should be used in case of no media
            ConfigureForAvailableMedia(1, mediaTips1, altMediaTips1, videoWidth, videoHeight);
            ConfigureForAvailableMedia(2, mediaTips2, altMediaTips2, videoWidth, videoHeight);
            ConfigureForAvailableMedia(3, mediaTips3, altMediaTips3, videoWidth, videoHeight);
            ConfigureForAvailableMedia(4, mediaTips4, altMediaTips4, videoWidth, videoHeight);
            
        }

        /// <summary>
        /// Show the window at a position and size.
        /// </summary>
        /// <param name="rect">rectangle defining the position and size.</param>
        public bool Show( Rect rect ) {
            // The window shrinks only when its base height exceeds 80% of the target height. A
            // base of 900 on a 1000-high rect gives 900 > 800, so scale = 800/900 ≈ 0.889; a base
            // of 700 keeps 1.0. The transform goes on the grid's LayoutTransform, so ActualWidth
            // and ActualHeight already reflect the scaled size when the window is centered.
            var height = rect.Height;
            // Note whether we scaled to fit
            double scale = 1.0;
            if (_baseHeight > 0 && height > 0 && _baseHeight > (height * 0.8)) {
                scale = height*0.8 / _baseHeight;
                var transform = new ScaleTransform(scale, scale);
                if (transform.CanFreeze) {
                    // Freezing makes the transform read-only, which is all grid_ContactUp needs.
                    transform.Freeze();
                }
                this.grid.LayoutTransform = transform;
            }

            // Show and UpdateLayout must come first so that actual widths are measured; equalizing
            // the buttons and centering both depend on them.
            this.Show();
            this.UpdateLayout();
            // Both button texts get the wider of the two widths, so the buttons match.
            double buttonWidth = Math.Max(this.tbLearnMore.ActualWidth, this.tbDone.ActualWidth);
            tbLearnMore.Width = buttonWidth;
            tbDone.Width = buttonWidth;

            // Force the window to take the focus
            WindowTrackerHelpers helpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
            helpers.SetAttachedWndToForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());

            // Set the top left to be in the middle of the rectangle
            this.Left = (rect.Left + rect.Right - this.ActualWidth) / 2;
            this.Top = (rect.Top + rect.Bottom - this.ActualHeight) / 2;

            // Reports whether the window was scaled down; CheckToShowSplash ignores the result.
            return (scale != 1.0);
        }

        /// <summary>
        /// Uses the extracted video if present, otherwise the placeholder image. If neither file
        /// exists, both elements keep their XAML visibility. Only tip 1 subscribes to MediaOpened,
        /// so only it plays as soon as its media opens.
        /// </summary>
        void ConfigureForAvailableMedia(int imgIndex, MediaElement mediaTip, Image altMediaTip, double width, double height )
        {
            string mediaResource = GetResourceForFilename(string.Format("splash_tips_{0}.mp4", imgIndex));
            string placeholderResource = GetResourceForFilename(string.Format("tips_{0}_placeholder.png",imgIndex));
            if (File.Exists(mediaResource))
            {
                mediaTip.Width = width;
                mediaTip.Height = height;
                mediaTip.MediaFailed += mediaTip_MediaFailed;
                mediaTip.Visibility = System.Windows.Visibility.Visible;
                altMediaTip.Visibility = System.Windows.Visibility.Hidden;
                if (mediaTip == this.mediaTips1)
                {
                    // When the media is loaded then play it
                    mediaTip.MediaOpened += mediaTip_MediaOpened;
                }
                // Set the source of the tip to play
                mediaTip.Source = new Uri(mediaResource, UriKind.RelativeOrAbsolute);
                // MediaEnded drives the chain of tips in mediaTip_MediaEnded.
                mediaTip.MediaEnded += mediaTip_MediaEnded;
            }
            else if (File.Exists(placeholderResource))
            {
                // The placeholder is decoded through a BitmapImage from the absolute path built by
                // GetResourceForFilename.
                Image img = altMediaTip;
                var uriSource = new Uri(placeholderResource);
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = uriSource;
                bi.EndInit();
                img.Source = bi;
                img.Width = width;
                img.Height = height;
                img.Visibility = System.Windows.Visibility.Visible;
                mediaTip.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// When a video fails to load, it is hidden and its placeholder element is revealed.
        /// ShowPlaceholderForVideo only changes visibility and loads no image.
        /// </summary>
        void mediaTip_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MediaElement mel = sender as MediaElement;
            if (mel != null)
            {
                mel.Visibility = System.Windows.Visibility.Hidden;
                ShowPlaceholderForVideo(mel);
            }
        }

        /// <summary>
        /// Matches the video to its placeholder by reference; any other element is ignored.
        /// </summary>
        void ShowPlaceholderForVideo(MediaElement mel)
        {
            if (mel == this.mediaTips1)
            {
                altMediaTips1.Visibility = System.Windows.Visibility.Visible;
            }
            else if (mel == this.mediaTips2)
            {
                altMediaTips2.Visibility = System.Windows.Visibility.Visible;
            }
            else if (mel == this.mediaTips3)
            {
                altMediaTips3.Visibility = System.Windows.Visibility.Visible;
            }
            else if (mel == this.mediaTips4)
            {
                altMediaTips4.Visibility = System.Windows.Visibility.Visible;
            }
        }

        void mediaTip_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Plays only once the window is loaded and on screen; before that, Window_Loaded
            // starts tip 1 through StartVideo.
            if (IsLoaded && IsVisible)
            {
                var mediaElement = sender as MediaElement;
                // Note that we start the clip playing at the beginning
                mediaElement.Play();
            }
        }

        /// <summary>
        /// Chains tips 1→2→3→4→1 while an instance exists. After Closing or Shutdown clears
        /// _instance, a clip that ends no longer starts another.
        /// </summary>
        void mediaTip_MediaEnded( object sender, RoutedEventArgs e ) {
            if (_instance != null) {
                MediaElement mel = sender as MediaElement;
                if (mel == this.mediaTips1) {
                    AdvanceToNextVideo(mel, this.mediaTips2);
                }
                else if (mel == this.mediaTips2) {
                    AdvanceToNextVideo(mel, this.mediaTips3);
                }
                else if (mel == this.mediaTips3) {
                    AdvanceToNextVideo(mel, this.mediaTips4);
                }
                else if (mel == this.mediaTips4) {
                    AdvanceToNextVideo(mel, this.mediaTips1);
                }
            }
        }
        /// <summary>
        /// Stops the ended clip and shows its play button. If _loopCounter is still below 8, it
        /// either replays the same clip (flag true, then set false) or starts the next clip (flag
        /// false), increments the counter and resets the flag. Once the counter reaches 8, an
        /// ending clip stays stopped with its play button visible.
        /// </summary>
        private void AdvanceToNextVideo(MediaElement current, MediaElement next)
        {
            current.Stop();
            ShowHidePlayButtonForVideo(current, true);
            if (_loopCounter < 8)
            {
                if (firstPlayForVideo)
                {
                    current.Play();
                    ShowHidePlayButtonForVideo(current, false);
                    firstPlayForVideo = false;
                }
                else
                {
                    next.Play();
                    _loopCounter++;
                    ShowHidePlayButtonForVideo(next, false);
                    firstPlayForVideo = true;
                }
            }

        }

        /// <summary>
        /// A visible play button marks a stopped clip that can be started. Hidden, rather than
        /// Collapsed, keeps its layout space.
        /// </summary>
        void ShowHidePlayButtonForVideo(MediaElement mel, Boolean show)
        {
            Visibility visibility;
            if (show)
                visibility = Visibility.Visible;
            else
                visibility = Visibility.Hidden;

            if(mel == this.mediaTips1){
                this.playButton1.Visibility = visibility;
            }
            else if (mel == this.mediaTips2){
                this.playButton2.Visibility = visibility;
            }
            else if (mel == this.mediaTips3){
                this.playButton3.Visibility = visibility;
            }
            else if (mel == this.mediaTips4){
                this.playButton4.Visibility = visibility;
            }
        }

        /// <summary>
        /// Handles a board contact lift: it hit-tests the point and, if the point lands on a video,
        /// makes that clip the only one playing.
        /// </summary>
        void grid_ContactUp(
            Int32 contactId,
            //WPF Point in Screen units relative to WPF Window.
            Point pt, Size size) {
            Point localPt = pt;
            //Adjust location if the grid is scaled.
            {
                ScaleTransform scale = grid.LayoutTransform as ScaleTransform;
                if (scale != null) {
                    // Applies the grid's scale factor. For example, a contact at (100, 50) with
                    // scale 0.889 is hit-tested at (88.9, 44.45).
                    localPt = new Point(pt.X * scale.ScaleX, pt.Y * scale.ScaleY);
                }
            }

            // Only a MediaElement hit starts playback; hits on any other element do nothing here.
            UIElement o = InputHitTest(localPt) as UIElement;
            if (o != null) {
                MediaElement me = o as MediaElement;
                  if (me != null){
                      StartVideo(me);
                  }
            }
        }

        /// <summary>
        /// Plays the target and stops the other three, so at most one tip runs; with no argument,
        /// tip 1 is chosen. Setting firstPlayForVideo to true makes the started clip replay once
        /// before the chain advances.
        /// </summary>
        void StartVideo(MediaElement target = null)
        {
            if (target == null)
            {
                target = this.mediaTips1;
            }
            PlayOrPauseMedia(mediaTips1, target);
            PlayOrPauseMedia(mediaTips2, target);
            PlayOrPauseMedia(mediaTips3, target);
            PlayOrPauseMedia(mediaTips4, target);
        }

        /// <summary>
        /// The first argument is the element being updated; the second is the one chosen to play.
        /// </summary>
        void PlayOrPauseMedia(MediaElement target, MediaElement comparison)
        {
            if ( target != null)
            {
                if ( target == comparison)
                {
                    ShowHidePlayButtonForVideo(target, false);
                    target.Play();
                    firstPlayForVideo = true;
                }
                else
                {
                    ShowHidePlayButtonForVideo(target, true);
                    target.Stop();
                }
            }
        }

        /// <summary>
        /// Builds &lt;user config&gt;/Media/&lt;assembly
        /// version&gt;/InkToolbars.Media.&lt;filename&gt;, which is the path LoadMediaResources
        /// writes each embedded resource to under its resource name. Both methods must derive the
        /// same version string, or the files are not found.
        /// </summary>
        string GetResourceForFilename(string filename)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return Path.Combine(Path.Combine(Path.Combine(Config.GetUserConfigDirectory(), "Media"),version), string.Format("InkToolbars.Media.{0}", filename));
        }

        /// <summary>
        /// Contact monitoring starts only when a helper exists. StartVideo then plays tip 1, and
        /// keyboard focus moves to the next element in tab order from whatever currently holds it.
        /// </summary>
        private void Window_Loaded( object sender, RoutedEventArgs e ) {
            if ( _helper != null ) {
                _consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
                // Subscribe to monitor contact down so we can take the focus immediately if needed
                _consumer.MonitorContactDown += _consumer_MonitorContactDown;
            }

            StartVideo();
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
            if (keyboardFocus != null)
                keyboardFocus.MoveFocus(request);
        }

        /// <summary>
        /// Brings the window to the foreground on a board contact only when it lacks keyboard
        /// focus.
        /// </summary>
        void _consumer_MonitorContactDown( Window w, int contactId, Point pt, Size size ) {
            // See if we should raise our window
            if (!HasEffectiveKeyboardFocus) {
                WindowTrackerHelpers helpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
                helpers.SetAttachedWndToForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
            }
        }

        /// <summary>
        /// Checks whether an attached board has a pen tray.
        /// </summary>
        private Boolean CheckForPenTrayBoard() {
            // Returns true at the first attached board that reports a pen tray, checking indices 0
            // through GetBoardCount() inclusive. Without a helper or BoardInfo, it returns false.
            BoardInfo info = BoardInfo.GetInstance();
            if (_helper != null && info != null) {
                int count = info.GetBoardCount();
                for (int board = 0; board <= count; board++) {
                    if (info.IsBoardAttached(board) && info.HasPenTray(board)) {
                        return true;
                    }
                }
            }
            return false;
        }

     
        #endregion

        #region Button events

        /// <summary>
        /// Close runs first, so Window_Closing clears _instance before the setting is saved. Only
        /// Done records the version; Learn More, help and Escape close without saving, so the
        /// splash comes back at the next launch.
        /// </summary>
        private void btnDone_Click( object sender, RoutedEventArgs e ) {
            Close();
            // Remember that this version was shown
            Settings.SetSetting(null, "SplashVersion", SplashScreenVersion, false);
        }

        /// <summary>
        /// Clearing _instance lets CheckToShowSplash create a new window later and stops the video
        /// chain in mediaTip_MediaEnded.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e ) {
            _instance = null;
        }

        /// <summary>
        /// Both help entries open help and then close without recording the shown version.
        /// </summary>
        private void btnLearnMore_Click( object sender, RoutedEventArgs e ) {
            OpenHelp();
            Close();
        }

        private void btnHelp_Click( object sender, EventArgs e ) {
            OpenHelp();
            Close();
        }

        #endregion

        #region Statics

        /// <summary>
        /// Opens the help and records the action
        /// </summary>
        private void OpenHelp()
        {
            // Opens the help URL through the shell, then logs a usage event tagged with the
            // application.
            Process.Start(SMARTAppLauncher.GetHelpURL(string.Empty));
            Event ev = new Event(UTEnum.Events.EVT_INK_TOOLBAR, Methods.METHOD_MODE_KEY);
            ev.push(Params.PARAM_APPLICATION, "SMART Ink");
            ev.log();
        }

        /// <summary>
        /// Called by the main application to permanently shutdown splash screen.
        /// </summary>
        public static void Shutdown() {
            // Nulling _syncObject inside its own lock disables CheckToShowSplash for good; a
            // second call finds null and does nothing.
            if (_syncObject != null) {
                lock (_syncObject) {
                    if (_instance != null) {
                        _instance.Close();
                        _instance = null;
                    }

                    _syncObject = null;
                }
            }
        }

        /// <summary>
        /// Deletes every subfolder whose path does not contain the current version string, plus
        /// every loose file in basePath. Failures are swallowed so startup continues. The match is
        /// a substring test on the full path.
        /// </summary>
        static void CleanUpImageCache(string basePath, string version) {
            if ( Directory.Exists(basePath) ) {
                var dirs = Directory.GetDirectories(basePath);
                foreach (var dir in dirs) {
                    if (!dir.Contains(version)) {
                        try {
                            RemoveDirectoryAndChildren(dir);
                        } catch (Exception) {
                            // ignored. Not a big deal if we can't clean up old versions
                        }
                    }
                }
                // Remove any media files in the base path
                var files = Directory.GetFiles(basePath);
                foreach (var file in files ) {
                    try {
                        File.Delete(file);
                    } catch (Exception) {
                        // ignored. Not a big deal if we can't clean up old versions
                    }
                }
            }
        }

        /// <summary>
        /// Prunes old version folders, makes sure the current one exists, then writes each manifest
        /// resource whose name starts with "InkToolbars.Media" (case-insensitive) into it under its
        /// resource name. Existing files are skipped, so extraction runs once per version. A failed
        /// copy deletes its partial file and rethrows to the outer catch, which logs and returns
        /// false; the remaining resources are not extracted, and the splash is not shown.
        /// </summary>
        public static async Task<Boolean> LoadMediaResources()
        {
            var folderPath = Path.Combine(Config.GetUserConfigDirectory(), "Media");
            var versionFolderName = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            
            // See if any old files has hangged around, and if so remove this is only meant to run at start up
            CleanUpImageCache(folderPath, versionFolderName);
            

            // Create directory for current media
            if ( !Directory.Exists(Path.Combine(folderPath, versionFolderName)) ) {
                Directory.CreateDirectory(Path.Combine(folderPath, versionFolderName));
            }

            
            var manifestResources = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            if (manifestResources != null)
            {
                try
                {
                    foreach (var resource in manifestResources)
                    {
                        if (resource.StartsWith("InkToolbars.Media",StringComparison.InvariantCultureIgnoreCase))
                        {
                            var fPath = Path.Combine(folderPath, versionFolderName, resource);
                            if (!File.Exists(fPath))
                            {
                                try
                                {
                                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                                    {
                                        using (var fs = new FileStream(fPath, FileMode.Create))
                                        {
                                            await stream.CopyToAsync(fs);
                                            await fs.FlushAsync();
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.Log(LogLevel.Error,"LoadMediaResources",e.StackTrace);
                                    // Removing the partial file matters because existing files are
                                    // skipped; a truncated copy would otherwise be kept as if
                                    // complete.
                                    File.Delete(fPath);
                                    throw;
                                }
                                
                            }
                        }
                    }
                }
                catch ( Exception e ) {
                    Logger.Log(LogLevel.Error, "LoadMediaResources", e.StackTrace);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Display where the splash was last shown, or null.
        /// </summary>
        public static String DisplayId {
            get { return _displayId; }
        }

        /// <summary>
        /// True only when an instance exists and is both loaded and visible.
        /// </summary>
        public static Boolean SplashIsVisible {
            get { return _instance != null && _instance.IsLoaded && _instance.IsVisible; }
        }

        /// <summary>
        /// Called by the main application to possibly show the splash screen.
        /// Note that splash screen can stay visible. Note that splash screen is always
        /// shown overtop (say app launch bringing it up while it is hidden).
        /// </summary>
        /// <param name="helper">Overlay helper object.</param>
        /// <param name="dispUtils">Resource dictionary provider.</param>
        /// <param name="toolbarSize">Resource dictionary size selector.</param>
        /// <param name="overrideSettings">Show even if already shown or disabled.</param>
        public static async Task<Boolean> CheckToShowSplash(IOverlayHelper helper, DisplayUtils dispUtils, ToolbarSize toolbarSize, Boolean overrideSettings = false) {
            // Gives up after Shutdown, or when the splash was already attempted this session,
            // unless overrideSettings is set.
            if (_syncObject == null || (_shownThisSession && !overrideSettings)) {
                return false;
            }

            if (SettingsHelper.IsCorporateInstall() && !overrideSettings)
                return false;

            object shownVersion = Settings.GetSettingValue(null, "SplashVersion");
            // A missing or non-int setting counts as 0, so with SplashScreenVersion 1 a new user
            // sees the splash; once Done stores 1, it is skipped. overrideSettings also bypasses
            // the Windows 7 check below.
            if ((      shownVersion is int ? (int)shownVersion : 0 ) < SplashScreenVersion || overrideSettings)
            {
                // Windows 7 seems to always have issues with video clips, so until it is resolved, always 
                // fall here for Windows 7
                if (OSUtilities.IsWindows7() && !overrideSettings)
                    return false;
                //Copy video resources to the user config directory
                if (!(await LoadMediaResources()))
                    return false;

                // The field is read again after the await because Shutdown may have nulled it
                // meanwhile. Locking on the local copy avoids locking on null.
                var syncObject = _syncObject;
                if (syncObject == null)
                    return false;

                lock (syncObject) {

                    // A repeated request while a window exists toggles Topmost to bring that
                    // window to the front and returns false.
                    if (_instance != null) // This can happen on double tap while opening.
                    {
                        _instance.Topmost = false;
                        _instance.Topmost = true;
                        return false;
                    }

            // Any failure while creating, sizing or showing is logged and still marks the session
            // as shown; the method returns true either way.
            try {
                Rect rectTool = Rect.Empty;
                _instance = new SplashWindow(helper);
                BoardInfo info = BoardInfo.GetInstance();
                if (helper != null && info != null) {
                    // Only the first connected board's rectangle is used, divided by DPI into WPF
                    // units. Without a helper or a board, rectTool stays Rect.Empty.
                    foreach (int num in info.GetConnectedBoardList()) {
                        //Create a WPF Rect from the given C# Rectangle.
                        rectTool = DPIUtils.DivideByDPI(RectHelpers.RectFromRectangle(info.GetBoardRect(num, false)));
                        break;
                        //Just pick the first one for now.
                    }
                }
                // Must run before Show(Rect), which reads the _baseHeight set here.
                _instance.UpdateComponentSize(dispUtils, toolbarSize);
                _instance.Show(rectTool);
                _shownThisSession = true;
                            _displayId = DisplayMapper.MapPointWPFToDisplay(new Point(_instance.Left, _instance.Top));
            } catch (Exception e) {
                Logger.LogException("CheckToShowSplash", e);
                _shownThisSession = true; //Okay, let's move on with application start.
            }
                    return true;
                        
                }
            }
            // Reached when the stored version is current and the call is not forced.
            return false;
        }

        #endregion

        /// <summary>
        /// Walks depth first: subfolders, then files, then the folder itself, because
        /// Directory.Delete without the recursive flag fails on a non-empty folder. A failed delete
        /// makes the result false but the walk continues; for example, one locked file leaves that
        /// file and its ancestors in place. Exceptions from GetDirectories or GetFiles are not
        /// caught here.
        /// </summary>
        public static Boolean RemoveDirectoryAndChildren(string dir) {
            //Recursive walk to remove all subdirectories.
            //Boolean contains non-recursive flag. ANDed throughout calls to return overall result.
            Boolean rVal = true;
            var subDirs = Directory.GetDirectories(dir);
            foreach (var sDir in subDirs)
            {
                rVal &= RemoveDirectoryAndChildren(sDir);
            }

            // Remove any media files in the base path
            var files = Directory.GetFiles(dir);
            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    rVal = false;
                    // ignored. Not a big deal if we can't clean up old versions
                }
            }
            try
            {
                Directory.Delete(dir);
            }
            catch (Exception)
            {
                rVal = false;
            }
            return rVal;
        }

        /// <summary>
        /// Closes only on the Escape command; other routed commands are ignored, and nothing is
        /// saved.
        /// </summary>
        private void CommandBinding_Executed( object sender, ExecutedRoutedEventArgs e ) {
            RoutedCommand routedCommand = e.Command as RoutedCommand;
            if ( routedCommand != null && routedCommand == DialogCommands.ESCCommand ) {
                Close();
            }
        }

        /// <summary>
        /// Each play button starts its own tip and stops the other three.
        /// </summary>
        private void playButton_Click(object sender, EventArgs e)
        {
            if (sender == this.playButton1)
            {
                StartVideo(this.mediaTips1);
            }
            else if (sender == this.playButton2)
            {
                StartVideo(this.mediaTips2);
            }
            else if (sender == this.playButton3)
            {
                StartVideo(this.mediaTips3);
            }
            if (sender == this.playButton4)
            {
                StartVideo(this.mediaTips4);
            }
        }
 
    }
}
