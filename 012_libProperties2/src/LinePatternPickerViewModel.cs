using System.Collections.Generic;
using System.Windows.Input;

namespace libProperties2
{
    /// <summary>
    /// Pattern picker that offers three sources: the default pattern, a custom image chosen through
    /// the host, or an object picked with the eyedropper.
    /// </summary>
    public class LinePatternPickerViewModel : ImagePickerViewModel
    {
        private bool _defaultPatternChecked;
        private bool _customImageChecked;
        private string _defaultPatternText;
        private string _customImageText;
        private string _selectObjectText;
        private bool _isDefaultPatternSelected;

        public bool DefaultPatternChecked
        {
            get { return _defaultPatternChecked; }
            set
            {
                if (value == _defaultPatternChecked)
                    return;

                _defaultPatternChecked = value;
                OnPropertyChanged(nameof(DefaultPatternChecked));
            }
        }

        public bool CustomImageChecked
        {
            get { return _customImageChecked; }
            set
            {
                if (value == _customImageChecked)
                    return;

                _customImageChecked = value;
                OnPropertyChanged(nameof(CustomImageChecked));
            }
        }

        public ICommand OnDefaultPatternCommand { get; set; }

        public string DefaultPatternText
        {
            get { return _defaultPatternText; }
            set
            {
                if (value == _defaultPatternText)
                    return;

                _defaultPatternText = value;
                OnPropertyChanged(nameof(DefaultPatternText));
            }
        }

        public string CustomImageText
        {
            get { return _customImageText; }
            set
            {
                if (value == _customImageText)
                    return;

                _customImageText = value;
                OnPropertyChanged(nameof(CustomImageText));
            }
        }

        public string SelectObjectText
        {
            get { return _selectObjectText; }
            set
            {
                if (value == _selectObjectText)
                    return;

                _selectObjectText = value;
                OnPropertyChanged(nameof(SelectObjectText));
            }
        }

        public ICommand SelectObjectCommand { get; set; }

        public bool IsDefaultPatternSelected
        {
            get { return _isDefaultPatternSelected; }
            set
            {
                if (value == _isDefaultPatternSelected)
                    return;

                _isDefaultPatternSelected = value;
                OnPropertyChanged(nameof(IsDefaultPatternSelected));
            }
        }

        public LinePatternPickerViewModel(uint controlId, INotebookWrapper wrapper) : base(controlId, wrapper)
        {
            // Set here so the default pattern starts selected, since the field would otherwise be
            // false.
            IsDefaultPatternSelected = true;
            OnDefaultPatternCommand = new CommandDelegate(command =>
            {
                // The path is cleared so the picker shows its empty-state text, and 0 is sent to
                // the host for this control.
                ImagePath = "";
                wrapper.OnPropertyChanged(controlId, 0);
            });

            // This replaces the base OnClick, so Browse opens the custom-view image selection
            // instead of the texture selection.
            OnClick = new CommandDelegate(onClick =>
            {
                wrapper.OnCustomViewSelectImageClicked(this);
            });

            SelectObjectCommand = new CommandDelegate(selectObject =>
            {
                // No extra argument is passed with the eyedropper request.
                wrapper.OnEyedropper(controlId, null);
            });
        }

        public void ResetLanguage(Dictionary<PropertiesTabLocalization.StringId, string> newStrings)
        {
            Name = newStrings[PropertiesTabLocalization.StringId.ePattern];
            DefaultPatternText = newStrings[PropertiesTabLocalization.StringId.eDefaultPattern];
            CustomImageText = newStrings[PropertiesTabLocalization.StringId.eCustomStampImage];
            SelectObjectText = newStrings[PropertiesTabLocalization.StringId.eSelectObject];
            ClickText = newStrings[PropertiesTabLocalization.StringId.eBrowse];
        }
    }
}
