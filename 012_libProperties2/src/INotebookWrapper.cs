namespace libProperties2
{
    using System.Windows.Media;

    /// <summary>
    /// Callback surface through which the panels report edits and button clicks. Each edit is
    /// identified by a control id, with an overload chosen by the type of the new value.
    /// </summary>
    public interface INotebookWrapper
    {
        void OnPropertyChanged(uint controlId, int newValue);
        void OnPropertyChanged(uint controlId, Color newColor);
        void OnPropertyChanged(uint controlId, Color color1, Color color2, int context);
        void OnPropertyChanged(uint controlId, string newValue);
        /// <summary>
        /// Reports an on or off change for one sub-item, given by subId, of the control.
        /// </summary>
        void OnPropertyChanged(uint controlId, uint subId, bool isOn);

        // click events
        void OnSelectImageTextureClicked(ImagePickerViewModel imagePickerViewModel, bool fromRadioButton);
        void OnCustomViewSelectImageClicked(LinePatternPickerViewModel linePatternPickerViewModel);
        /// <summary>
        /// Passes a callback that accepts the picked Color.
        /// </summary>
        void OnEyedropper(uint controlId, System.Action<Color> colorPanelColor);
    }
}
