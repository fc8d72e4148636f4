/*
 * A WPF confirmation window asks whether to close an ink toolbar, with texts and layout chosen by
 * toolbar type. The constructor applies the font, localized texts and a scale, and
 * UpdateComponentSize then pulls sizes and styles from DisplayUtils for one ToolbarSize. Show and
 * each board contact-down while unfocused push the window to the foreground. Cancel or the ESC
 * command raises ToolbarCloseConfirmed with false. Close raises it with true and then saves
 * StartupMode from the run-again checkbox, which Window_Loaded filled from that same setting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.Dialogs;
using DraveZo;
using VelleVioWindowTracker;
using SMARTInkWindowTracker;
using RalsaTra;

namespace InkToolbars.View.InkToolbar
{
	public partial class CloseConfirmDialog : Window
	{
		/// <summary>
		/// May be null, in which case Window_Loaded creates no board consumer and board contacts
		/// never refocus the window.
		/// </summary>
		private IOverlayHelper _helper;

		private BoardAwareConsumer _consumer;

		/// <summary>
		/// Fixed at construction, this picks the Finger or general texts, hides the checkbox and
		/// zeroes the third spacer row for Finger.
		/// </summary>
		private ToolbarType _toolbarType;

		/// <summary>
		/// Raised with false for cancel and true for close; neither click handler closes the window
		/// itself.
		/// </summary>
		internal event ToolbarCloseConfirmedHandler ToolbarCloseConfirmed;

		public CloseConfirmDialog(IOverlayHelper helper, ToolbarType toolbarType, double scaleX, double scaleY)
		{
			_helper = helper;
			_toolbarType = toolbarType;
			// Must run before the named elements are touched, since TranslateContents and the
			// Click hookups below use them.
			InitializeComponent();
			// The font is replaced only when a non-null family comes back; otherwise the markup
			// font stays.
			System.Windows.Media.FontFamily properFontFamily = LocalizationUtils.GetInstance().GetProperFontFamily(false);
			if (properFontFamily != null)
			{
				FontFamily = properFontFamily;
			}
			TranslateContents();
			CancelBtn.Click += CancelBtn_Click;
			CloseBtn.Click += CloseBtn_Click;
			// As a LayoutTransform the scale is applied before layout, so measuring uses the
			// scaled size rather than only the drawing.
			g.LayoutTransform = new ScaleTransform(scaleX, scaleY);
		}

		private void TranslateContents()
		{
			if (_toolbarType == ToolbarType.Finger)
			{
				ConfirmTitle.Text = StringConstants.STR_SETTINGS_FINGER_INK_TITLE;
				FirstMessageTxt.Text = StringConstants.STR_CLOSE_FINGER_DLG_CONFIRM;
				SecondMessageTxt.Text = StringConstants.STR_CLOSE_FINGER_DLG_REOPEN;
				// Hidden still reserves space, so UpdateComponentSize gives the third spacer row
				// zero height for Finger.
				RunAgainChk.Visibility = Visibility.Hidden;
			}
			else
			{
				ConfirmTitle.Text = StringConstants.STR_SMART_INK;
				FirstMessageTxt.Text = StringConstants.STR_CLOSE_DLG_CONFIRM;
				SecondMessageTxt.Text = StringConstants.STR_CLOSE_DLG_REOPEN;
				RunAgainText.Text = StringConstants.STR_RUN_INK_AGAIN_TEXT;
			}
			CancelBtnText.Text = StringConstants.STR_CANCEL;
			CloseBtnText.Text = StringConstants.STR_CLOSE_DLG_CLOSE_BTN;
			// Only the two messages and two button texts switch direction; the title and run-again
			// text keep their markup direction.
			if (LocalizationUtils.GetInstance().CheckLangRtoL())
			{
				FirstMessageTxt.FlowDirection = FlowDirection.RightToLeft;
				SecondMessageTxt.FlowDirection = FlowDirection.RightToLeft;
				CancelBtnText.FlowDirection = FlowDirection.RightToLeft;
				CloseBtnText.FlowDirection = FlowDirection.RightToLeft;
			}
			else
			{
				FirstMessageTxt.FlowDirection = FlowDirection.LeftToRight;
				SecondMessageTxt.FlowDirection = FlowDirection.LeftToRight;
				CancelBtnText.FlowDirection = FlowDirection.LeftToRight;
				CloseBtnText.FlowDirection = FlowDirection.LeftToRight;
			}
		}

		/// <summary>
		/// Each value is cast directly, so a resource that is null or not of the cast type throws
		/// here.
		/// </summary>
		public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
		{
			Width = (double)dispUtils.GetResource(size, "doubleConfirmWindowWidth");
			double value = (double)dispUtils.GetResource(size, "doubleLeftSpaceCol");
			// One resource value sets all three column gaps.
			leftSpaceCol.Width = new GridLength(value);
			BetweenSpaceCol.Width = new GridLength(value);
			rightSpaceCol.Width = new GridLength(value);
			double value2 = (double)dispUtils.GetResource(size, "doubleConfirmTopSpaceRow");
			topSpaceRow.Height = new GridLength(value2);
			double value3 = (double)dispUtils.GetResource(size, "doubleConfirmFirstSpaceRow");
			firstSpaceRow.Height = new GridLength(value3);
			double value4 = (double)dispUtils.GetResource(size, "doubleConfirmSecondSpaceRow");
			secondSpaceRow.Height = new GridLength(value4);
			if (_toolbarType == ToolbarType.Finger)
			{
				thirdSpaceRow.Height = new GridLength(0.0);
			}
			else
			{
				double value5 = (double)dispUtils.GetResource(size, "doubleConfirmThirdSpaceRow");
				thirdSpaceRow.Height = new GridLength(value5);
			}
			double value6 = (double)dispUtils.GetResource(size, "doubleConfirmBottomSpaceRow");
			bottomSpaceRow.Height = new GridLength(value6);
			HighlightBorder.Style = (Style)dispUtils.GetResource(size, "ConfirmWindowBorderStyle");
			LineSeparator.BorderBrush = (SolidColorBrush)dispUtils.GetResource(size, "SolidGreyBrush");
			ConfirmTitle.Style = (Style)dispUtils.GetResource(size, "ConfirmWindowTitleStyle");
			FirstMessageTxt.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
			SecondMessageTxt.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
			// Matches TranslateContents, which only fills RunAgainText for non-Finger toolbars.
			if (_toolbarType != ToolbarType.Finger)
			{
				RunAgainText.Style = (Style)dispUtils.GetResource(size, "LabelTextStyle");
			}
			CloseBtn.Style = (Style)dispUtils.GetResource(size, "BlueButtonStyle");
			CloseBtnText.Style = (Style)dispUtils.GetResource(size, "ButtonTextStyle");
			CancelBtn.Style = (Style)dispUtils.GetResource(size, "GreyButtonStyle");
			CancelBtnText.Style = (Style)dispUtils.GetResource(size, "ButtonTextStyle");
		}

		/// <summary>
		/// Because this hides rather than overrides Window.Show, a call through a Window reference
		/// skips the foreground and focus steps.
		/// </summary>
		public new void Show()
		{
			base.Show();
			((IWindowTrackerHelpers)new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers())).SetAttachedWndToForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
			CloseBtn.Focus();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (_helper != null)
			{
				_consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
				_consumer.MonitorContactDown += _consumer_MonitorContactDown;
			}
			StartupMode startupMode = StartupMode.DefaultMode;
			object settingValue = Settings.GetSettingValue(null, "StartupMode");
			// Only boxed ints are used; any other value or a missing setting keeps DefaultMode,
			// and an int outside the enum still casts.
			if (settingValue != null && settingValue is int)
			{
				try
				{
					startupMode = (StartupMode)(int)settingValue;
				}
				catch (Exception)
				{
				}
			}
			// Any mode besides DefaultMode and ClearMode leaves the checkbox in its markup state.
			if (startupMode == StartupMode.DefaultMode)
			{
				RunAgainChk.IsChecked = true;
			}
			else if (startupMode == StartupMode.ClearMode)
			{
				RunAgainChk.IsChecked = false;
			}
			// Focus first moves on from whatever element holds it, then Close takes it regardless.
			TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
			UIElement uIElement = Keyboard.FocusedElement as UIElement;
			if (uIElement != null)
			{
				uIElement.MoveFocus(request);
			}
			CloseBtn.Focus();
		}

		private void _consumer_MonitorContactDown(Window w, int contactId, Point pt, Size size)
		{
			// A touch brings the window forward only when it lacks keyboard focus, so repeated
			// touches while focused do nothing.
			if (!base.HasEffectiveKeyboardFocus)
			{
				((IWindowTrackerHelpers)new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers())).SetAttachedWndToForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle());
			}
		}

		private void CancelBtn_Click(object sender, EventArgs args)
		{
			if (this.ToolbarCloseConfirmed != null)
			{
				this.ToolbarCloseConfirmed(this, new ToolbarCloseRequestEventArgs(false));
			}
		}

		/// <summary>
		/// Subscribers run before the setting is saved, so during the event they still read the
		/// previous StartupMode.
		/// </summary>
		private void CloseBtn_Click(object sender, EventArgs args)
		{
			if (this.ToolbarCloseConfirmed != null)
			{
				this.ToolbarCloseConfirmed(this, new ToolbarCloseRequestEventArgs(true));
			}
			StartupMode startupMode = StartupMode.DefaultMode;
			bool? isChecked = RunAgainChk.IsChecked;
			// Only an explicit false gives ClearMode; null counts as checked. For Finger the
			// hidden checkbox's state is still saved.
			if (isChecked.HasValue && !isChecked.Value)
			{
				startupMode = StartupMode.ClearMode;
			}
			Settings.SetSetting(null, "StartupMode", (int)startupMode);
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			RoutedCommand routedCommand = e.Command as RoutedCommand;
			// ESC takes the same path as Cancel, raising the event with false.
			if (routedCommand != null && routedCommand == DialogCommands.ESCCommand)
			{
				CancelBtn_Click(this, EventArgs.Empty);
			}
		}
	}
}
