/*
 * Hosts an element in the inner grid g between a primary button and an optional alternate button,
 * and records which of them, or Escape, closed the window. UpdateComponentSize reads margins, font
 * sizes and styles from DisplayUtils resources for a toolbar size. It also forwards the call to
 * the hosted element when that element is an ISizingComponent. Show gives both button labels the
 * wider of their two widths and brings the window to the foreground, and ShowDialog runs Show once
 * before going modal. Callers read ButtonPressed after the window closes rather than the dialog
 * result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using VelleVioWindowTracker;
using Forms = System.Windows.Forms;
using System.Windows.Markup;


namespace InkToolbars.View.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogBase.xaml
    /// </summary>
    public partial class DialogBase : Window, ISizingComponent
    {
        ///////////////////////////////////////////////////////////////////
        // Class members
        private DisplayUtils _dispUtils = null;
        /// <summary>
        /// Together with _dispUtils, this caches the last applied size, so styles are re-read only
        /// on the first call or when the size changes.
        /// </summary>
        private ToolbarSize _currentSize;

        public enum DialogButtonPressed
        {
            Primary,
            Alternate,
            None
        }

        /// <summary>
        /// None stays the result when the window is closed by anything other than the two buttons
        /// or Escape.
        /// </summary>
        private DialogButtonPressed _buttonPressed = DialogButtonPressed.None;

        ///////////////////////////////////////////////////////////////////
        // Constructors & Destructors
        public DialogBase()
        {
            InitializeComponent();

            // The font family from LocalizationUtils replaces the window's own font only when one
            // is returned.
            FontFamily proper = LocalizationUtils.GetInstance().GetProperFontFamily(false);
            if (null != proper)
            {
                FontFamily = proper;
            }
        }

        ////////////////////////////////////////////////////////////////////
        // Public Methods
        public DialogButtonPressed ButtonPressed
        {
            get
            {
                return _buttonPressed;
            }
        }

        /// <summary>
        /// Update the size of the component
        /// </summary>
        /// <param name="toolbarSize">Size for the toolbar</param>
        public void UpdateComponentSize(DisplayUtils displayUtils, ToolbarSize toolbarSize)
        {
            // A repeat call with an unchanged size keeps the earlier DisplayUtils for this block.
            // The new one is still handed to the hosted element below.
            if(_dispUtils == null || _currentSize != toolbarSize)
            {
                _dispUtils = displayUtils;
                _currentSize = toolbarSize;

                // One resource sizes all four margin rows and columns.
                GridLength outerMarginDimension = new GridLength((double)_dispUtils.GetResource(_currentSize, "doubleOuterMargin"));
                marginLeft.Width = outerMarginDimension;
                marginRight.Width = outerMarginDimension;
                marginTop.Height = outerMarginDimension;
                marginBottom.Height = outerMarginDimension;

                tbAlternate.FontSize = (double)_dispUtils.GetResource(_currentSize, "doubleDialogButtonFontSize");
                tbPrimary.FontSize = (double)_dispUtils.GetResource(_currentSize, "doubleDialogButtonFontSize");

                tbAlternate.Style = (Style)_dispUtils.GetResource(_currentSize, "ActiveButtonTextStyle");
                tbPrimary.Style = (Style)_dispUtils.GetResource(_currentSize, "NormalButtonTextStyle");

                btnAlternate.Style = (Style)_dispUtils.GetResource(_currentSize, "GreyButtonStyle");
                btnPrimary.Style = (Style)_dispUtils.GetResource(_currentSize, "BlueButtonStyle");
            }

            // The hosted element is resized on every call, even when the block above is skipped.
            if (null != CentralContent)
            {
                if (CentralContent is ISizingComponent)
                {
                    (CentralContent as ISizingComponent).UpdateComponentSize(displayUtils, toolbarSize);
                }
            }

            // Forcing layout refreshes ActualWidth and ActualHeight, which the derived dialogs
            // read right after this call to position the window.
            this.UpdateLayout();
        }

        ////////////////////////////////////////////////////////////////////
        // Override methods
        public new void Show()
        {
			base.Show();

            // Width matching runs only when both buttons show, and a null AlternateButtonText
            // hides the alternate one. UpdateLayout first measures the new text, then both labels
            // take the larger width; for example, widths of 80 and 120 give 120 each.
            if (btnAlternate.IsVisible && btnPrimary.IsVisible)
            {
                UpdateLayout();
                double maximum = Math.Max(tbAlternate.ActualWidth, tbPrimary.ActualWidth);
                tbAlternate.Width = maximum;
                tbPrimary.Width = maximum;
            }

			btnPrimary.Focus();

			//Refind the dialog box 
			WindowTrackerHelpers trackerHelper = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
			// EnsureHandle creates the native window handle if needed, and the tracker helper uses
			// that handle to bring this window to the foreground.
			trackerHelper.SetAttachedWndToForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
        }

		public new Nullable<Boolean> ShowDialog()
		{
			// WPF's ShowDialog throws on a window that is already visible. The window is therefore
			// hidden again once Show has run its label sizing and foreground step.
			Show();
			//Need to have the window shown once, but do not want to actually leave it visible
			Hide();

			btnPrimary.Focus();

			// The button handlers set no DialogResult, so this returns false after a button close;
			// ButtonPressed tells which button was used.
			return base.ShowDialog();
		}

        ////////////////////////////////////////////////////////////////////
        // Dependency Properties
		#region Central Content
		public static readonly DependencyProperty CentralContentProperty = 
            DependencyProperty.Register("CentralContent", typeof(UIElement), 
                typeof(DialogBase), new UIPropertyMetadata(null, 
                    new PropertyChangedCallback(OnCentralContentPropertyChanged)));

		public event DependencyPropertyChangedEventHandler CentralContentChanged;

		public UIElement CentralContent
        {
            get { return (UIElement)GetValue(CentralContentProperty); }
            set { SetValue(CentralContentProperty, value); }
        }

		/// <summary>
		/// Static callback required by the dependency property metadata. It forwards to the virtual
		/// instance handler so subclasses can override the reaction.
		/// </summary>
		private static void OnCentralContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as DialogBase).OnCentralContentChanged(args);
		}

		/// <summary>
		/// Each new value is appended to the inner grid after the earlier content is removed, so
		/// setting this more than once replaces the element. Null adds nothing.
		/// </summary>
		protected virtual void OnCentralContentChanged(DependencyPropertyChangedEventArgs args)
		{
			UIElement oldElement = args.OldValue as UIElement;
			if (oldElement != null)
			{
				g.Children.Remove(oldElement);
			}

			UIElement element = args.NewValue as UIElement;
            if(element != null)
            {
                g.Children.Add(element);
            }

            //Raise the event
            if (CentralContentChanged != null)
            {
                // Listeners are notified only after the grid already holds the new element.
                CentralContentChanged(this, args);
            }
		}
		#endregion

		#region Primary Button Text
		public static readonly DependencyProperty PrimaryButtonTextProperty = 
            DependencyProperty.Register("PrimaryButtonText", typeof(string),
				typeof(DialogBase), new UIPropertyMetadata(null, 
                    new PropertyChangedCallback(OnPrimaryButtonTextPropertyChanged)));

        public event DependencyPropertyChangedEventHandler PrimaryButtonTextChanged;

		public string PrimaryButtonText
		{
            get { return (string)GetValue(PrimaryButtonTextProperty); }
            set { SetValue(PrimaryButtonTextProperty, value); }
		}

        private static void OnPrimaryButtonTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DialogBase).OnPrimaryButtonTextChanged(args);
        }


        protected virtual void OnPrimaryButtonTextChanged(DependencyPropertyChangedEventArgs args)
        {
            // Null only clears the primary label; unlike the alternate button, the primary button
            // is never hidden.
            tbPrimary.Text = args.NewValue as string;

            //route the event
            if (PrimaryButtonTextChanged != null)
            {
                PrimaryButtonTextChanged(this, args);
            }
        }
		#endregion

		#region Alternate Button Text
		public static readonly DependencyProperty AlternateButtonTextProperty = 
            DependencyProperty.Register("AlternateButtonText", 	typeof(string),
				typeof(DialogBase), new UIPropertyMetadata(null, 
                    new PropertyChangedCallback(OnAlternateButtonTextPropertyChanged)));

        public event DependencyPropertyChangedEventHandler AlternateButtonTextChanged;

		public string AlternateButtonText
		{
            get { return (string)GetValue(AlternateButtonTextProperty); }
            set { SetValue(AlternateButtonTextProperty, value); }
		}

        private static void OnAlternateButtonTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DialogBase).OnAlternateButtonTextChanged(args);
        }

        protected virtual void OnAlternateButtonTextChanged(DependencyPropertyChangedEventArgs args)
        {
            // Only null hides the alternate button, and Hidden keeps its layout space. An empty
            // string leaves the button visible with no text.
            if (args.NewValue == null)
            {
                btnAlternate.Visibility = System.Windows.Visibility.Hidden;
                tbAlternate.Text = "";
            }
            else
            {
                btnAlternate.Visibility = System.Windows.Visibility.Visible;
                tbAlternate.Text = args.NewValue as string;
            }

            //route the event
            if (AlternateButtonTextChanged != null)
            {
                AlternateButtonTextChanged(this, args);
            }
        }
		#endregion

        ////////////////////////////////////////////////////////////////////
        // Event handlers
        private void btnAlternate_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored before Close, so it can still be read after the window has
            // closed, including once ShowDialog returns.
            _buttonPressed = DialogButtonPressed.Alternate;
			Close();
        }

        private void btnPrimary_Click(object sender, RoutedEventArgs e)
        {
			_buttonPressed = DialogButtonPressed.Primary;
			Close();
        }

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			RoutedCommand cmd = e.Command as RoutedCommand;
			if (cmd != null)
			{
				// Only the Escape command closes the dialog here, and it sets ButtonPressed back
				// to None.
				if (cmd == DialogCommands.ESCCommand)
				{
					_buttonPressed = DialogButtonPressed.None;
					Close();
				}
			}
		}

	}
}
