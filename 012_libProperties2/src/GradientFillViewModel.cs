using System.Windows.Media;

namespace libProperties2
{
    /// <summary>
    /// Gradient fill settings for one control. A change is forwarded to the host only while the
    /// toggle is checked, and always as the full set of both colors plus the style index.
    /// </summary>
    public class GradientFillViewModel : ToggleViewModel
    {
        private Color _color1 = Colors.Blue;
        private Color _color2 = Colors.White;
        private string _color1text;
        private string _color2text;
        private ComboBoxViewModel _style;
        public string Color1Text
        {
            get { return _color1text; }
            set
            {
                if (_color1text != value)
                {
                    _color1text = value;
                    OnPropertyChanged(nameof(Color1Text));
                }
            }
        }

        public Color Color1
        {
            get { return _color1; }
            set
            {
                if (!_color1.Equals(value))
                {
                    _color1 = value;
                    OnPropertyChanged(nameof(Color1));

                    // Colors can be set while unchecked without touching the selected object;
                    // checking the toggle later sends the current values through OnValueChanged.
                    if (IsChecked)
                    {
                        NotebookWrapper.OnPropertyChanged(ControlId, Color1, Color2, Style.SelectedIndex);
                    }
                }
            }
        }

        public string Color2Text
        {
            get { return _color2text; }
            set
            {
                if (_color2text != value)
                {
                    _color2text = value;
                    OnPropertyChanged(nameof(Color2Text));
                }
            }
        }

        public Color Color2
        {
            get { return _color2; }
            set
            {
                if (!_color2.Equals(value))
                {
                    _color2 = value;
                    OnPropertyChanged(nameof(Color2));

                    if (IsChecked)
                    {
                        NotebookWrapper.OnPropertyChanged(ControlId, Color1, Color2, Style.SelectedIndex);
                    }
                }
            }
        }

        public ComboBoxViewModel Style
        {
            get { return _style; }
            set
            {
                if (_style != value)
                {
                    _style = value;
                    OnPropertyChanged(nameof(Style));
                }
            }
        }

        /// <summary>
        /// Style must be assigned before any color setter runs while checked, because those setters
        /// read Style.SelectedIndex.
        /// </summary>
        public GradientFillViewModel(uint controlId, INotebookWrapper wrapper) : base(controlId, wrapper)
        {
            // The toggle callback sends the values without checking IsChecked, so they go out on
            // both check and uncheck.
            OnValueChanged = new CommandDelegate(command =>
            {
                NotebookWrapper.OnPropertyChanged(ControlId, Color1, Color2, Style.SelectedIndex);
            });

            Style = new ComboBoxViewModel(new CommandDelegate(command =>
            {
                if (IsChecked)
                {
                    NotebookWrapper.OnPropertyChanged(ControlId, Color1, Color2, Style.SelectedIndex);
                }
            }), controlId, wrapper);
        }

        public void ResetLanguage(System.Collections.Generic.Dictionary<PropertiesTabLocalization.StringId, string> newStrings)
        {
            Name = newStrings[PropertiesTabLocalization.StringId.eGradientFill];
            Color1Text = newStrings[PropertiesTabLocalization.StringId.eColorOne];
            Color2Text = newStrings[PropertiesTabLocalization.StringId.eColorTwo];
            Style.Name = newStrings[PropertiesTabLocalization.StringId.eStyle];
            // The selection is read before ResetContent so it can be restored once the list is
            // refilled in the new language.
            var selectedIndex = Style.SelectedIndex;
            Style.ResetContent();
            // The order of these four entries defines the index sent to the host: 0 horizontal, 1
            // vertical, 2 forward diagonal, 3 backward diagonal.
            Style.AddString(newStrings[PropertiesTabLocalization.StringId.eHorizontal]);
            Style.AddString(newStrings[PropertiesTabLocalization.StringId.eVertical]);
            Style.AddString(newStrings[PropertiesTabLocalization.StringId.eForwardDiagonal]);
            Style.AddString(newStrings[PropertiesTabLocalization.StringId.eBackwardDiagonal]);
            Style.SetCurrentSelection(selectedIndex);
        }

        /// <summary>
        /// newMode is an index into the four style entries above.
        /// </summary>
        public void SetGradientMode(int newMode)
        {
            Style.SetCurrentSelection(newMode);
        }

        public void SetColor1(Color newColor)
        {
            Color1 = newColor;
        }

        public void SetColor2(Color newColor)
        {
            Color2 = newColor;
        }
    }
}
