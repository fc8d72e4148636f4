using System.Windows;
using System.Windows.Input;

namespace libProperties2
{
    /// <summary>
    /// Base picker for image textures. KeepImageSize and ScaleImageToFit act as a pair of radio
    /// options that the commands keep exclusive.
    /// </summary>
    public class ImagePickerViewModel : ToggleViewModel
    {
        public ICommand OnClick { get; set; }

        private string _imagePath;

        public ICommand OnKeepImageSizeClicked { get; set; }

        public ICommand OnScaleImageToFitClicked { get; set; }

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (value != _imagePath)
                {
                    _imagePath = value;
                    OnPropertyChanged(nameof(ImagePath));
                }
            }
        }

        private string _clickText;
        public string ClickText
        {
            get { return _clickText; }
            set
            {
                if (value != _clickText)
                {
                    _clickText = value;
                    OnPropertyChanged(nameof(ClickText));
                }
            }
        }

        /// <summary>
        /// This starts as Visible, the enum default, until ShowScaleFitOptions is called.
        /// </summary>
        private Visibility _scaleAndFitVisibility;
        public Visibility ScaleAndFitVisibility
        {
            get { return _scaleAndFitVisibility; }
            set
            {
                if (value != _scaleAndFitVisibility)
                {
                    _scaleAndFitVisibility = value;
                    OnPropertyChanged(nameof(ScaleAndFitVisibility));
                }
            }
        }

        /// <summary>
        /// Keeping the image size is the initial choice, matching ScaleImageToFit starting false.
        /// </summary>
        private bool _keepImageSize = true;
        public bool KeepImageSize
        {
            get { return _keepImageSize; }
            set
            {
                if (value != _keepImageSize)
                {
                    _keepImageSize = value;
                    OnPropertyChanged(nameof(KeepImageSize));
                }
            }
        }

        private bool _scaleImageToFit;
        public bool ScaleImageToFit
        {
            get { return _scaleImageToFit; }
            set
            {
                if (value != _scaleImageToFit)
                {
                    _scaleImageToFit = value;
                    OnPropertyChanged(nameof(ScaleImageToFit));
                }
            }
        }

        private string _keepImageString;
        public string KeepImageString
        {
            get { return _keepImageString; }
            set
            {
                if (value != _keepImageString)
                {
                    _keepImageString = value;
                    OnPropertyChanged(nameof(KeepImageString));
                }
            }
        }

        private string _scaleImageString;
        public string ScaleImageString
        {
            get { return _scaleImageString; }
            set
            {
                if (value != _scaleImageString)
                {
                    _scaleImageString = value;
                    OnPropertyChanged(nameof(ScaleImageString));
                }
            }
        }

        public ImagePickerViewModel(uint controlId, INotebookWrapper wrapper) : base(controlId, wrapper)
        {
            OnClick = new CommandDelegate(onClick =>
            {
                // false marks a fresh browse. The size commands below pass true to reapply with
                // the new sizing.
                wrapper.OnSelectImageTextureClicked(this, false);
            });

            // Toggling always clears the image and sends 0, whichever way the toggle moved.
            OnValueChanged = new CommandDelegate(command =>
            {
                ImagePath = "";
                wrapper.OnPropertyChanged(controlId, 0);
            });

            // Both flags are set before calling the host, so the wrapper reads the new sizing
            // choice.
            OnKeepImageSizeClicked = new CommandDelegate(command =>
            {
                KeepImageSize = true;
                ScaleImageToFit = false;
                wrapper.OnSelectImageTextureClicked(this,true);
            });

            OnScaleImageToFitClicked = new CommandDelegate(command =>
            {
                KeepImageSize = false;
                ScaleImageToFit = true;
                wrapper.OnSelectImageTextureClicked(this,true);
            });
        }

        public void ShowScaleFitOptions(bool bShow)
        {
            ScaleAndFitVisibility = bShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
