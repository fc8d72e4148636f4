using libProperties2.PropertiesTabLocalization;
using System;
using System.Collections.Generic;

namespace libProperties2.PropertyGroupViewModels
{
    /// <summary>
    /// Fill settings group. Every control property is assigned from outside and must be set before
    /// ResetLanguage runs.
    /// </summary>
    internal class FillEffectsViewModel : ObservableObject, IPropertiesGroupViewModel
    {
        #region Properties

        TransparencyDraggerViewModel _transparencyDragger;
        public TransparencyDraggerViewModel TransparencyDragger
        {
            get
            {
                return _transparencyDragger;
            }
            set 
            {
                if (_transparencyDragger != value)
                {
                    _transparencyDragger = value;
                    OnPropertyChanged("TransparencyDragger");
                }
            }
        }

        ToggleViewModel _noFill;
        public ToggleViewModel NoFill
        {
            get
            {
                return _noFill;
            }
            set
            {
                if (_noFill != value)
                {
                    _noFill = value;
                    OnPropertyChanged("NoFill");
                }
            }
        }

        SingleColorViewModel _solidFill;
        public SingleColorViewModel SolidFill
        {
            get
            {
                return _solidFill;
            }
            set
            {
                if (_solidFill != value)
                {
                    _solidFill = value;
                    OnPropertyChanged("SolidFill");
                }
            }
        }

        GradientFillViewModel _gradientFill;
        public GradientFillViewModel GradientFill
        {
            get
            {
                return _gradientFill;
            }
            set
            {
                if (_gradientFill != value)
                {
                    _gradientFill = value;
                    OnPropertyChanged("GradientFill");
                }
            }
        }

        ToggleViewModel _fadeCheckBox;
        public ToggleViewModel FadeCheckBox
        {
            get
            {
                return _fadeCheckBox;
            }
            set
            {
                if (_fadeCheckBox != value)
                {
                    _fadeCheckBox = value;
                    OnPropertyChanged("FadeCheckBox");
                }
            }
        }

        ComboBoxViewModel _fadeComboBox;
        public ComboBoxViewModel FadeComboBox
        {
            get
            {
                return _fadeComboBox;
            }
            set
            {
                if (_fadeComboBox != value)
                {
                    _fadeComboBox = value;
                    OnPropertyChanged("FadeComboBox");
                }
            }
        }

        ImagePickerViewModel _imageTexturePicker;
        public ImagePickerViewModel ImageTexturePicker
        {
            get
            {
                return _imageTexturePicker;
            }
            set
            {
                if (_imageTexturePicker != value)
                {
                    _imageTexturePicker = value;
                    OnPropertyChanged("ImageTexturePicker");
                }
            }
        }

        /// <summary>
        /// Runs when the fade checkbox is toggled; it enables the fade-time box to match and
        /// reports the new state to the notebook.
        /// </summary>
        public CommandDelegate OnFadeTimeEnabled { get; set; }

        BackgroundPatternSelectorViewModel _patternFill;
        public BackgroundPatternSelectorViewModel PatternFill
        {
            get
            {
                return _patternFill;
            }
            set
            {
                if (_patternFill != value)
                {
                    _patternFill = value;
                    OnPropertyChanged("PatternFill");
                }
            }
        }

        #endregion

        public FillEffectsViewModel()
        {
            // The command parameter must be the fade ToggleViewModel; any other value makes
            // toggleModel null and throws.
            OnFadeTimeEnabled = new CommandDelegate((p) =>
            {
                ToggleViewModel toggleModel = p as ToggleViewModel;

                // FadeComboBox must already be assigned through SetFillEffectsFadeInkComboBox
                // before the checkbox is used.
                FadeComboBox.IsEnabled = toggleModel.IsChecked;

                // The checked state is sent as 1 when checked and 0 when not.
                toggleModel.GetNotebookWrapper().OnPropertyChanged(toggleModel.ControlId, Convert.ToInt32(toggleModel.IsChecked));
            });
        }

        /// <summary>
        /// Relabels every fill control. Each StringId used must be present in newStrings, or the
        /// indexer throws.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            TransparencyDragger.Name = newStrings[StringId.eTransparencyDragger];
            TransparencyDragger.DecreaseTooltip = newStrings[StringId.eDecreaseTransparencyTooltip];
            TransparencyDragger.IncreaseTooltip = newStrings[StringId.eIncreaseTransparencyTooltip];
            NoFill.Name = newStrings[StringId.eNoFill];
            FadeCheckBox.Name = newStrings[StringId.eFadeCheckBox];
            FadeComboBox.Name = newStrings[StringId.eFadeComboBox];
            SolidFill.Name = newStrings[StringId.eSolidFill];
            // The gradient control relabels itself from the same strings.
            GradientFill.ResetLanguage(newStrings);

            ImageTexturePicker.Name = newStrings[StringId.eImageFill];
            ImageTexturePicker.ClickText = newStrings[StringId.eBrowse];
            ImageTexturePicker.KeepImageString = newStrings[StringId.eKeepImageSize];
            ImageTexturePicker.ScaleImageString = newStrings[StringId.eScaleImageToFit];

            PatternFill.Name = newStrings[StringId.ePatternFill];
            PatternFill.ForegroundColorString = newStrings[StringId.eForegroundColorString];
            PatternFill.BackgroundColorString = newStrings[StringId.eBackgroundColorString];
        }
    }
}
