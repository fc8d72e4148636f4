namespace libProperties2.PropertyGroupViewModels
{
    using libProperties2.PropertiesTabLocalization;
    using libProperties2.UIEnums;
    using System.Collections.Generic;

    /// <summary>
    /// Property group for text: line spacing, added spacing, colour, paragraph buttons, font style
    /// buttons, font face and font size.
    /// </summary>
    internal class TextStyleViewModel : ObservableObject, IPropertiesGroupViewModel
    {
        private ComboBoxViewModel _lineSpacingCombo;
        private ToggleViewModel _addSpaceCheckBox;
        private SingleColorViewModel _textColor;
        private ParagraphButtonsViewModel _paragraphButtons;
        private FontStyleButtonsViewModel _fontStyleButtons;
        private ComboBoxViewModel _fontFaceCombo;
        private ComboBoxViewModel _fontSizeCombo;

        public ComboBoxViewModel LineSpacingCombo
        {
            get => this._lineSpacingCombo;
            set
            {
                if (this._lineSpacingCombo != value)
                {
                    this._lineSpacingCombo = value;
                    OnPropertyChanged(nameof(this.LineSpacingCombo));
                }
            }
        }

        public ToggleViewModel AddSpaceCheckBox
        {
            get => this._addSpaceCheckBox;
            set
            {
                if (this._addSpaceCheckBox != value)
                {
                    this._addSpaceCheckBox = value;
                    OnPropertyChanged(nameof(this.AddSpaceCheckBox));
                }
            }
        }

        public SingleColorViewModel TextColor
        {
            get => this._textColor;
            set
            {
                if (this._textColor != value)
                {
                    this._textColor = value;
                    OnPropertyChanged(nameof(this.TextColor));
                }
            }
        }

        public ParagraphButtonsViewModel ParagraphButtons
        {
            get => this._paragraphButtons;
            set
            {
                if (value != this._paragraphButtons)
                {
                    this._paragraphButtons = value;
                    OnPropertyChanged(nameof(this.ParagraphButtons));
                }
            }
        }

        public FontStyleButtonsViewModel FontStyleButtons
        {
            get => this._fontStyleButtons;
            set
            {
                if (value != this._fontStyleButtons)
                {
                    this._fontStyleButtons = value;
                    OnPropertyChanged(nameof(this.FontStyleButtons));
                }
            }
        }

        /// <summary>
        /// Assigning a new combo fills it with an empty entry followed by every installed font
        /// family, in the order System.Drawing returns them. No change notification is raised here,
        /// so a view already bound to this property keeps showing the old combo.
        /// </summary>
        public ComboBoxViewModel FontFaceCombo
        {
            get => this._fontFaceCombo;
            set
            {
                if (value != this._fontFaceCombo)
                {
                    this._fontFaceCombo = value;

                    // Creates the Values collection if it is null, so that the AddString calls
                    // below have somewhere to put their entries.
                    if (this._fontFaceCombo.Values == null)
                    {
                        this._fontFaceCombo.Values = new System.Collections.ObjectModel.ObservableCollection<string>();
                    }

                    // The empty first entry sits at index 0, ahead of every font name.
                    this.FontFaceCombo.AddString(string.Empty);

                    // add fonts
                    foreach (System.Drawing.FontFamily family in System.Drawing.FontFamily.Families)
                    {
                        this.FontFaceCombo.AddString(family.Name);
                    }
                }
            }
        }

        /// <summary>
        /// This setter raises no change notification, so replacing the combo after binding does not
        /// update the view.
        /// </summary>
        public ComboBoxViewModel FontSizeCombo
        {
            get => this._fontSizeCombo;
            set
            {
                if (value != this._fontSizeCombo)
                {
                    this._fontSizeCombo = value;
                }
            }
        }

        /// <summary>
        /// Only four captions are relabelled. Text colour, font style buttons and font size keep
        /// whatever names they already had.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            this.LineSpacingCombo.Name = newStrings[StringId.eLineSpacing];
            this.AddSpaceCheckBox.Name = newStrings[StringId.eAddSpacing];
            this.ParagraphButtons.Name = newStrings[StringId.eParagraphStyle];
            // The font face combo is labelled with the font style caption.
            this.FontFaceCombo.Name = newStrings[StringId.eFontStyle];
        }
    }
}
