namespace libProperties2.PropertyGroupViewModels
{
    using libProperties2.PropertiesTabLocalization;
    using System.Collections.Generic;

    /// <summary>
    /// Property group for chart options: four toggles, three text fields and a start, end and step
    /// for each axis. Every child view model must be assigned before ResetLanguage runs, because it
    /// dereferences each one without a null check.
    /// </summary>
    internal class GraphSettingsViewModel : ObservableObject, IPropertiesGroupViewModel
    {
        private ToggleViewModel _showNumbers;
        private ToggleViewModel _verticalLines;
        private ToggleViewModel _horizontalLines;
        private ToggleViewModel _showPointLabels;
        private TextEditViewModel _title;
        private TextEditViewModel _xLabel;
        private TextEditViewModel _yLabel;
        private FloatEditViewModel _xRangeStart;
        private FloatEditViewModel _xRangeEnd;
        private FloatEditViewModel _xRangeInterval;
        private FloatEditViewModel _yRangeStart;
        private FloatEditViewModel _yRangeEnd;
        private FloatEditViewModel _yRangeInterval;

        /// <summary>
        /// Each setter raises a change notification only when the reference differs, so assigning
        /// the same instance again does not rebind the view.
        /// </summary>
        public ToggleViewModel ShowNumbers
        {
            get => this._showNumbers;
            set
            {
                if (this._showNumbers != value)
                {
                    this._showNumbers = value;
                    OnPropertyChanged(nameof(this.ShowNumbers));
                }
            }
        }

        public ToggleViewModel VerticalLines
        {
            get => this._verticalLines;
            set
            {
                if (this._verticalLines != value)
                {
                    this._verticalLines = value;
                    OnPropertyChanged(nameof(this.VerticalLines));
                }
            }
        }

        public ToggleViewModel HorizontalLines
        {
            get => this._horizontalLines;
            set
            {
                if (this._horizontalLines != value)
                {
                    this._horizontalLines = value;
                    OnPropertyChanged(nameof(this.HorizontalLines));
                }
            }
        }

        public ToggleViewModel ShowPointLabels
        {
            get => this._showPointLabels;
            set
            {
                if (this._showPointLabels != value)
                {
                    this._showPointLabels = value;
                    OnPropertyChanged(nameof(this.ShowPointLabels));
                }
            }
        }

        public TextEditViewModel Title
        {
            get => this._title;
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    OnPropertyChanged(nameof(this.Title));
                }
            }
        }

        public TextEditViewModel XLabel
        {
            get => this._xLabel;
            set
            {
                if (this._xLabel != value)
                {
                    this._xLabel = value;
                    OnPropertyChanged(nameof(this.XLabel));
                }
            }
        }

        public TextEditViewModel YLabel
        {
            get => this._yLabel;
            set
            {
                if (this._yLabel != value)
                {
                    this._yLabel = value;
                    OnPropertyChanged(nameof(this.YLabel));
                }
            }
        }

        public FloatEditViewModel XRangeStart
        {
            get => this._xRangeStart;
            set
            {
                if (this._xRangeStart != value)
                {
                    this._xRangeStart = value;
                    OnPropertyChanged(nameof(this.XRangeStart));
                }
            }
        }

        public FloatEditViewModel XRangeEnd
        {
            get => this._xRangeEnd;
            set
            {
                if (this._xRangeEnd != value)
                {
                    this._xRangeEnd = value;
                    OnPropertyChanged(nameof(this.XRangeEnd));
                }
            }
        }

        public FloatEditViewModel XRangeInterval
        {
            get => this._xRangeInterval;
            set
            {
                if (this._xRangeInterval != value)
                {
                    this._xRangeInterval = value;
                    OnPropertyChanged(nameof(this.XRangeInterval));
                }
            }
        }

        public FloatEditViewModel YRangeStart
        {
            get => this._yRangeStart;
            set
            {
                if (this._yRangeStart != value)
                {
                    this._yRangeStart = value;
                    OnPropertyChanged(nameof(this.YRangeStart));
                }
            }
        }

        public FloatEditViewModel YRangeEnd
        {
            get => this._yRangeEnd;
            set
            {
                if (this._yRangeEnd != value)
                {
                    this._yRangeEnd = value;
                    OnPropertyChanged(nameof(this.YRangeEnd));
                }
            }
        }

        public FloatEditViewModel YRangeInterval
        {
            get => this._yRangeInterval;
            set
            {
                if (this._yRangeInterval != value)
                {
                    this._yRangeInterval = value;
                    OnPropertyChanged(nameof(this.YRangeInterval));
                }
            }
        }

        /// <summary>
        /// Relabels every caption from the supplied table. A missing key throws
        /// KeyNotFoundException, and the labels assigned before it keep the new language while the
        /// rest keep the old one.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            this.ShowNumbers.Name = newStrings[StringId.eShowNumbers];
            this.VerticalLines.Name = newStrings[StringId.eVerticalLines];
            this.HorizontalLines.Name = newStrings[StringId.eHorizontalLines];
            this.ShowPointLabels.Name = newStrings[StringId.eShowPointLabels];
            this.Title.Name = newStrings[StringId.eTitle];
            // The X and Y axis labels share one caption, so both fields show the same text and
            // only their position tells them apart.
            this.XLabel.Name = newStrings[StringId.eLabel];
            this.YLabel.Name = newStrings[StringId.eLabel];
            // The start, end and step captions are also shared between the two axes, so the X and
            // Y range fields show identical names.
            this.XRangeStart.Name = newStrings[StringId.eStart];
            this.XRangeEnd.Name = newStrings[StringId.eEnd];
            this.XRangeInterval.Name = newStrings[StringId.eStep];
            this.YRangeStart.Name = newStrings[StringId.eStart];
            this.YRangeEnd.Name = newStrings[StringId.eEnd];
            this.YRangeInterval.Name = newStrings[StringId.eStep];
        }
    }
}
