using libProperties2.UIEnums;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using libProperties2.PropertiesTabLocalization;

namespace libProperties2
{
    /// <summary>
    /// Interaction logic for Properties2TabView.xaml
    /// </summary>
    public partial class Properties2Tab : UserControl
    {
        private const uint WS_VISIBLE = 0x10000000;
        private const uint WS_CHILD = 0x40000000;

        //
        // We use DIP units, and scale by 96/DPI[xy] to provide the
        // proper displayable size for our window.
        //
        internal const double WINDOWS_DIP_DPI = 96; // Windows Device-Independent Pixel dpi

        private readonly Properties2TabViewModel _viewModel;

        /// <summary>
        /// Builds the panel as a child window of the native host window, so the host owns it and
        /// destroying hostHwnd destroys it too. HwndSource needs an STA thread, so this must be
        /// called from one.
        /// </summary>
        public static Properties2Tab Create(IntPtr hostHwnd, INotebookWrapper notebookWrapper)
        {
            Properties2Tab view = new Properties2Tab(notebookWrapper);

            // WS_CHILD embeds the window at the top-left corner of hostHwnd, and WS_VISIBLE shows
            // it without a separate ShowWindow call.
            var hwndSourceParameters = new HwndSourceParameters
            ("WPFProperties2SourceWindow")
            {
                PositionX = 0,
                PositionY = 0,
                ParentWindow = hostHwnd,
                WindowStyle = (int)(WS_CHILD | WS_VISIBLE),
            };

            // Create the child window and set the WPF content
            var windowSource = new HwndSource(hwndSourceParameters);
            windowSource.RootVisual = view;
            // The native window follows the control's Width and Height, so SetSize only needs to
            // set those two values.
            windowSource.SizeToContent = SizeToContent.WidthAndHeight;
            // Paints any area not covered by content in the system control color.
            windowSource.CompositionTarget.BackgroundColor = SystemColors.ControlColor;

            // Hardware rendering is kept only when the setting is a nonzero DWORD. A missing key,
            // a missing value or a value of another type all read as 0. ProcessRenderMode applies
            // to every WPF window in the process, not just this one.
            if ((Registry.GetValue(
                "HKEY_CURRENT_USER\\Software\\SMART Technologies\\Notebook Software\\SMART Notebook\\Settings",
                "WPFAcceleration", 0) as int? ?? 0) == 0)
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            return view;
        }

        /// <summary>
        /// DataContext gives the XAML bindings the view model, and every public setter below
        /// forwards to it.
        /// </summary>
        public Properties2Tab(INotebookWrapper wrapper)
        {
            InitializeComponent();
            _viewModel = new Properties2TabViewModel(wrapper);
            DataContext = _viewModel;
        }

        /// <summary>
        /// Uses the DPI of the desktop device context, one value for the whole screen, not the
        /// monitor the window is on. For example, 300 x 150 px at 144 DPI gives 200 x 100 DIP.
        /// </summary>
        internal static void Pixels2Dip(int xPx, int yPx, out double xDip, out double yDip)
        {
            using (var graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                xDip = WINDOWS_DIP_DPI * xPx / graph.DpiX;
                yDip = WINDOWS_DIP_DPI * yPx / graph.DpiY;
            }
        }
        public void Dip2Pixels(double xDip, double yDip, out int xPx, out int yPx)
        {
            using (var graph =
                System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // The cast truncates, so 101 DIP at 144 DPI is 151.5 px and becomes 151 px.
                xPx = (int)(xDip / WINDOWS_DIP_DPI * graph.DpiX);
                yPx = (int)(yDip / WINDOWS_DIP_DPI * graph.DpiY);
            }
        }
        public void SetSize(int cx, int cy)
        {
            if (null == this)
                return;

            // Queued on the control's dispatcher so the host can call this from another thread.
            // Width and Height are set only on the dispatcher thread, and the call returns before
            // the size is applied.
            Dispatcher.InvokeAsync(() =>
            {
                Pixels2Dip(cx, cy, out double xDip, out double yDip);
                Width = xDip;
                Height = yDip;
            });
        }

        /// <summary>
        /// Relabels the panel's text through the view model after the host switches language.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            _viewModel.ResetLanguage(newStrings);
        }

        public void SetGroupButtonVisible(PROPTABGROUP buttonId, bool show)
        {
            _viewModel.SetGroupButtonVisible(buttonId, show);
        }

        public void HideAllGroupButtons()
        {
            _viewModel.HideAllGroupButtons();
        }

        public void SetSelectedGroup(PROPTABGROUP groupId)
        {
            _viewModel.SetSelectedGroup(groupId);
        }
        public PROPTABGROUP GetSelectedGroup()
        {
            return _viewModel.GetSelectedGroup();
        }

        public void SetSaveToolSettingsEnabled(bool isEnabled)
        {
            _viewModel.SaveToolSettingsButton.IsChecked = isEnabled;
        }
        public bool IsSaveToolSettingsEnabled()
        {
            return _viewModel.SaveToolSettingsButton.IsChecked;
        }
        /// <summary>
        /// Collapsed rather than Hidden, so the button leaves no gap in the layout.
        /// </summary>
        public void SetSaveToolSettingsVisible(bool isVisible)
        {
            if (isVisible)
                _viewModel.SaveToolSettingsButton.Visibility = Visibility.Visible;
            else
                _viewModel.SaveToolSettingsButton.Visibility = Visibility.Collapsed;
        }
        public bool IsSaveToolSettingsVisible()
        {
            // Reports false for both Hidden and Collapsed.
            return _viewModel.SaveToolSettingsButton.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// These setters only forward the host's control view models to the panel's view model, and
        /// the view keeps no state of its own for them.
        /// </summary>
        public void SetGraphShowNumbers(ToggleViewModel viewModel)
        {
            _viewModel.SetGraphShowNumbers(viewModel);
        }
        public void SetGraphHorizontalLines(ToggleViewModel viewModel)
        {
            _viewModel.SetGraphHorizontalLines(viewModel);
        }
        public void SetGraphVerticalLines(ToggleViewModel viewModel)
        {
            _viewModel.SetGraphVerticalLines(viewModel);
        }
        public void SetGraphShowPointLabels(ToggleViewModel viewModel)
        {
            _viewModel.SetGraphShowPointLabels(viewModel);
        }
        public void SetGraphTitle(TextEditViewModel viewModel)
        {
            _viewModel.SetGraphTitle(viewModel);
        }
        public void SetGraphXLabel(TextEditViewModel viewModel)
        {
            _viewModel.SetGraphXLabel(viewModel);
        }
        public void SetGraphXRangeStart(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphXRangeStart(viewModel);
        }
        public void SetGraphXRangeEnd(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphXRangeEnd(viewModel);
        }
        public void SetGraphXRangeInterval(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphXRangeInterval(viewModel);
        }
        public void SetGraphYRangeStart(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphYRangeStart(viewModel);
        }
        public void SetGraphYRangeEnd(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphYRangeEnd(viewModel);
        }
        public void SetGraphYRangeInterval(FloatEditViewModel viewModel)
        {
            _viewModel.SetGraphYRangeInterval(viewModel);
        }
        public void SetGraphYLabel(TextEditViewModel viewModel)
        {
            _viewModel.SetGraphYLabel(viewModel);
        }

        public void SetFillEffectsTransparencyDragger(TransparencyDraggerViewModel viewModel)
        {
            _viewModel.SetFillEffectsTransparencyDragger(viewModel);
        }
        public void SetFillEffectsNoFill(ToggleViewModel viewModel)
        {
            _viewModel.SetFillEffectsNoFill(viewModel);
        }
        public void SetFillEffectsSolidFill(SingleColorViewModel viewModel)
        {
            _viewModel.SetFillEffectsSolidFill(viewModel);
        }
        public void SetFillEffectsGradientFill(GradientFillViewModel viewModel)
        {
            _viewModel.SetFillEffectsGradientFill(viewModel);
        }
        public void SetFillEffectsPatternSelector(BackgroundPatternSelectorViewModel viewModel)
        {
            _viewModel.SetFillEffectsPatternSelector(viewModel);
        }
        public void SetLineStyleThicknessSelector(ThicknessSelectorViewModel viewModel)
        {
            _viewModel.SetLineStyleThicknessSelector(viewModel);
        }
        public void SetLineStyleLineColor(SingleColorViewModel viewModel)
        {
            _viewModel.SetLineStyleLineColor(viewModel);
        }
        public void SetLineStylePatternPicker(LinePatternPickerViewModel viewModel)
        {
            _viewModel.SetLineStylePatternPicker(viewModel);
        }
        public void SetLineStyleLineStyleComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetLineStyleLineStyleComboBox(viewModel);
        }
        public void SetLineStyleStartCapComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetLineStyleStartCapComboBox(viewModel);
        }
        public void SetLineStyleEndCapComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetLineStyleEndCapComboBox(viewModel);
        }
        public void SetFillEffectsFadeInkCheckBox(ToggleViewModel viewModel)
        {
            _viewModel.SetFillEffectsFadeInkCheckBox(viewModel);
        }
        public void SetFillEffectsFadeInkComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetFillEffectsFadeInkComboBox(viewModel);
        }
        public void SetFillEffectsImagePicker(ImagePickerViewModel viewModel)
        {
            _viewModel.SetFillEffectsImagePicker(viewModel);
        }
        public void SetObjectAnimationTypeComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetObjectAnimationTypeComboBox(viewModel);
        }
        public void SetObjectAnimationDirectionComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetObjectAnimationDirectionComboBox(viewModel);
        }
        public void SetObjectAnimationSpeedComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetObjectAnimationSpeedComboBox(viewModel);
        }
        public void SetObjectAnimationOccursComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetObjectAnimationOccursComboBox(viewModel);
        }
        public void SetObjectAnimationRepeatsComboBox(ComboBoxViewModel viewModel)
        {
            _viewModel.SetObjectAnimationRepeatsComboBox(viewModel);
        }
        public void SetTextStyleLineSpacingCombo(ComboBoxViewModel viewModel)
        {
            _viewModel.SetTextStyleLineSpacingCombo(viewModel);
        }
        public void SetTextStyleAddSpaceCheckBox(ToggleViewModel viewModel)
        {
            _viewModel.SetTextStyleAddSpaceCheckBox(viewModel);
        }
        public void SetTextStyleTextColor(SingleColorViewModel viewModel)
        {
            _viewModel.SetTextStyleTextColor(viewModel);
        }
        public void SetParagraphStyleButtons(ParagraphButtonsViewModel viewModel)
        {
            _viewModel.SetParagraphStyleButtons(viewModel);
        }//SetParagraphStyleButtons

        public void SetLeftAlignmentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetLeftAlignmentButton(viewModel);
        }
        public void SetRightAlignmentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetRightAlignmentButton(viewModel);
        }
        public void SetCenterAlignmentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetCenterAlignmentButton(viewModel);
        }
        public void SetVerticalAlignmentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetVerticalAlignmentButton(viewModel);
        }
        public void SetBulletTextButton(ToggleViewModel viewModel)
        {
            _viewModel.SetBulletTextButton(viewModel);
        }
        public void SetNumberTextButton(ToggleViewModel viewModel)
        {
            _viewModel.SetNumberTextButton(viewModel);
        }
        public void SetDropcapTextButton(ToggleViewModel viewModel)
        {
            _viewModel.SetDropcapTextButton(viewModel);
        }
        public void SetDecreaseIndentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetDecreaseIndentButton(viewModel);
        }
        public void SetIncreaseIndentButton(ToggleViewModel viewModel)
        {
            _viewModel.SetIncreaseIndentButton(viewModel);
        }

        public void SetFontStyleButtons(FontStyleButtonsViewModel viewModel)
        {
            _viewModel.SetFontStyleButtons(viewModel);
        }
        public void SetBoldFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetBoldFontButton(viewModel);
        }
        public void SetItalicFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetItalicFontButton(viewModel);
        }
        public void SetUnderscoredFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetUnderscoredFontButton(viewModel);
        }
        public void SetCrossedFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetCrossedFontButton(viewModel);
        }
        public void SetSubscriptFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetSubscriptFontButton(viewModel);
        }
        public void SetSuperscriptFontButton(ToggleViewModel viewModel)
        {
            _viewModel.SetSuperscriptFontButton(viewModel);
        }
        public void SetFontFaceCombo(ComboBoxViewModel viewModel)
        {
            _viewModel.SetFontFaceCombo(viewModel);
        }
        public void SetFontSizeCombo(ComboBoxViewModel viewModel)
        {
            _viewModel.SetFontSizeCombo(viewModel);
        }
        public void SetSaveToolSettingsButton(ToggleViewModel viewModel)
        {
            _viewModel.SetSaveToolSettingsButton(viewModel);
        }
    }// class Properties2Tab : UserControl
}
