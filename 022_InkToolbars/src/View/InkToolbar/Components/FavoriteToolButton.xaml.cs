/*
 * Provides a square toggle button on the toolbar for one saved favourite ink tool, which it draws
 * through its embedded pen display, `currentPenDisplay`. The constructor gives the display its
 * context, colour and default toolset before handing it the tool, and the tool shown there is what
 * `InkTool`, `ToolChangeXML` and `CheckOnMatch` read. `Mode`, `IsTouched` and `IsReactive` are
 * dependency properties so that XAML styles can bind to them. A change to `Mode` is passed from
 * the static callback to the instance virtual and then out through `ModeChanged`.
 */
using DraveZo;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for FavoriteToolButton.xaml
    /// </summary>
    public partial class FavoriteToolButton : System.Windows.Controls.Primitives.ToggleButton, ISizingComponent
    {
        private int _index;

        /// <summary>
        /// `Mode` starts as `Standard`.
        /// </summary>
        public enum DisplayMode { Standard, Edit };
        
        /// <summary>
        /// `Pressed` is raised only by `RaisePressed`, and only with board click arguments.
        /// </summary>
        public event EventHandler Pressed;

        public static readonly DependencyProperty IsTouchedProperty = DependencyProperty.Register("IsTouched", typeof(bool), typeof(FavoriteToolButton), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsReactiveProperty = DependencyProperty.Register("IsReactive", typeof(bool), typeof(FavoriteToolButton), new UIPropertyMetadata(true));
        
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(DisplayMode), typeof(FavoriteToolButton), new UIPropertyMetadata(DisplayMode.Standard, new PropertyChangedCallback(OnModePropertyChanged)));
        public event DependencyPropertyChangedEventHandler ModeChanged;

        /// <summary>
        /// `index` is kept as given, with no range check. `inkTool` becomes the tool that this
        /// button displays and matches against.
        /// </summary>
        public FavoriteToolButton(int index, InkTool inkTool)
        {
            _index = index;
            // `InitializeComponent` must run first, because it creates `currentPenDisplay` from
            // the XAML. The display calls below would fail on a null field without it.
            InitializeComponent();
            currentPenDisplay.SetContext("Footer");
            currentPenDisplay.SetPhysicalToolColor(Colors.Black);
            currentPenDisplay.SetCurrentToolset(Model.ToolsetConfig.ToolSet.CreateDefaultToolset());
            // The tool is set last, after the context, colour and toolset that the display needs
            // are already in place.
            currentPenDisplay.CurrentTool = inkTool;
        }

        /// <summary>
        /// Update size resources.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            Width = (double)dispUtils.GetResource(size, "doubleFavoriteButtonSize");
            // The button is kept square: the height follows whatever width the size resource
            // gives.
            Height = Width;
            this.Style = dispUtils.GetResource(size, "FavoriteToolButtonStyle") as Style;

            // The pen display is resized with the same resources so its drawing fits the new
            // button size.
            currentPenDisplay.UpdateComponentSize(dispUtils, size);
        }

        public void RaisePressed(EventArgs e)
        {
            // Any other `EventArgs` type gives null here, so the event is not raised for it at
            // all.
            var ev = e as BoardGridClickEventArgs;
            if (Pressed != null && ev != null)
            {
                Pressed(this, ev);
            }
        }

        #region internal properties

        /// <summary>
        /// Forwards the change to the instance, so subclasses can override `OnModeChanged` instead
        /// of registering their own callback.
        /// </summary>
        static private void OnModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as FavoriteToolButton).OnModeChanged(args);
        }
        protected virtual void OnModeChanged(DependencyPropertyChangedEventArgs args)
        {
            if (ModeChanged != null)
                ModeChanged(this, args);
        }

        public bool IsTouched
        {
            get { return (bool)GetValue(IsTouchedProperty); }
            set { SetValue(IsTouchedProperty, value); }
        }

        public bool IsReactive
        {
            get { return (bool)GetValue(IsReactiveProperty); }
            set { SetValue(IsReactiveProperty, value); }
        }

        public DisplayMode Mode
        {
            get { return (DisplayMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        internal string ToolChangeXML
        {
            get { return currentPenDisplay.CurrentTool.CreationXML; }
        }

        internal int Index
        {
            get { return _index; }
            set
            {
                _index = value;
            }
        }

        internal InkTool InkTool
        {
            get { return currentPenDisplay.CurrentTool; }
        }

        /// <summary>
        /// Sets `IsChecked` from the result as a side effect. A null tool gives false, and
        /// `clearOnly` forces false without comparing, which unchecks the button. Otherwise the
        /// check is `MatchesBasic` against the displayed tool.
        /// </summary>
        internal bool CheckOnMatch(InkTool inkTool, bool clearOnly = false)
        {
            bool isMatch = false;
            if (inkTool != null && !clearOnly)
            {
                isMatch = inkTool.MatchesBasic(currentPenDisplay.CurrentTool);
            }
            this.IsChecked = isMatch;
            return isMatch;
        }

        #endregion
    }
}
