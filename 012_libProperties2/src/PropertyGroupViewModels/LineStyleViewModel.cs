namespace libProperties2.PropertyGroupViewModels
{
    using System.Collections.Generic;
    using libProperties2.PropertiesTabLocalization;
    using libProperties2.UIEnums;

    /// <summary>
    /// Property group for line colour, thickness, pattern, style and both end caps. All six
    /// children must be set before ResetLanguage is called.
    /// </summary>
    internal class LineStyleViewModel : ObservableObject, IPropertiesGroupViewModel
    {
        private ThicknessSelectorViewModel _thicknessSelector;
        private SingleColorViewModel _lineColor;
        private LinePatternPickerViewModel _linePatternPicker;
        private ComboBoxViewModel _lineStyle;
        private ComboBoxViewModel _lineStyleStartCap;
        private ComboBoxViewModel _lineStyleEndCap;

        /// <summary>
        /// Each setter compares references and raises a change notification only for a new
        /// instance.
        /// </summary>
        public ThicknessSelectorViewModel ThicknessSelector
        {
            get => this._thicknessSelector;
            set
            {
                if (value != this._thicknessSelector)
                {
                    this._thicknessSelector = value;
                    OnPropertyChanged(nameof(this.ThicknessSelector));
                }
            }
        }

        public SingleColorViewModel LineColor
        {
            get => this._lineColor;
            set
            {
                if (this._lineColor != value)
                {
                    this._lineColor = value;
                    OnPropertyChanged(nameof(this.LineColor));
                }
            }
        }

        public LinePatternPickerViewModel LinePatternPicker
        {
            get => this._linePatternPicker;
            set
            {
                if (value != this._linePatternPicker)
                {
                    this._linePatternPicker = value;
                    OnPropertyChanged(nameof(this.LinePatternPicker));
                }
            }
        }

        public ComboBoxViewModel LineStyle
        {
            get => this._lineStyle;
            set
            {
                if (value != this._lineStyle)
                {
                    this._lineStyle = value;
                    OnPropertyChanged(nameof(this.LineStyle));
                }
            }
        }

        public ComboBoxViewModel LineStyleStartCap
        {
            get => this._lineStyleStartCap;
            set
            {
                if (value != this._lineStyleStartCap)
                {
                    this._lineStyleStartCap = value;
                    OnPropertyChanged(nameof(this.LineStyleStartCap));
                }
            }
        }

        public ComboBoxViewModel LineStyleEndCap
        {
            get => this._lineStyleEndCap;
            set
            {
                if (value != this._lineStyleEndCap)
                {
                    this._lineStyleEndCap = value;
                    OnPropertyChanged(nameof(this.LineStyleEndCap));
                }
            }
        }

        /// <summary>
        /// Relabels the line captions. A missing key throws partway through, leaving the earlier
        /// captions already changed.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            this.LineColor.Name = newStrings[StringId.eColour];
            this.ThicknessSelector.Name = newStrings[StringId.eThickness];
            // The pattern picker relabels its own captions from the same table, so that table must
            // also hold every key the picker reads.
            this.LinePatternPicker.ResetLanguage(newStrings);
            this.LineStyle.Name = newStrings[StringId.eLineStyle];
            // The end-cap combos reuse the generic start and end captions that the chart range
            // fields also use.
            this.LineStyleStartCap.Name = newStrings[StringId.eStart];
            this.LineStyleEndCap.Name = newStrings[StringId.eEnd];
        }
    }
}
