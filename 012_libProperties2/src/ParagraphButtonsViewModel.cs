using System;

namespace libProperties2
{
    /// <summary>
    /// Groups the paragraph toggles. Alignment buttons are mutually exclusive among left, center
    /// and right, and so are the bullet, numbered and drop-cap buttons. The vertical and indent
    /// buttons stand alone.
    /// </summary>
    public class ParagraphButtonsViewModel : ElementViewModelBase
    {
        private ToggleViewModel _leftAlignmentButton;
        private ToggleViewModel _centerAlignmentButton;
        private ToggleViewModel _rightAlignmentButton;
        private ToggleViewModel _verticalAlignmentButton;
        private ToggleViewModel _bulletTextButton;
        private ToggleViewModel _numberTextButton;
        private ToggleViewModel _dropcapTextButton;
        private ToggleViewModel _decreaseIndentButton;
        private ToggleViewModel _increaseIndentButton;

        public ToggleViewModel LeftAlignmentButton
        { 
            get { return _leftAlignmentButton; }
            set { 
                if (value != _leftAlignmentButton)
                {
                    _leftAlignmentButton = value;
                    OnPropertyChanged(nameof(LeftAlignmentButton));
                }
            }
        }
        public ToggleViewModel CenterAlignmentButton {
            get { return _centerAlignmentButton; }
            set {
                if (value != _centerAlignmentButton)
                {
                    _centerAlignmentButton = value;
                    OnPropertyChanged(nameof(CenterAlignmentButton));
                }
            }
        }
        public ToggleViewModel RightAlignmentButton {
            get { return _rightAlignmentButton; }
            set {
                if (value != _rightAlignmentButton) {
                    _rightAlignmentButton = value;
                    OnPropertyChanged(nameof(RightAlignmentButton));
                }
            }
        }
        public ToggleViewModel VerticalAlignmentButton {
            get { return _verticalAlignmentButton; }
            set {
                if (value != _verticalAlignmentButton) {
                    _verticalAlignmentButton = value;
                    OnPropertyChanged(nameof(VerticalAlignmentButton));
                }
            }
        }
        public ToggleViewModel BulletTextButton {
            get { return _bulletTextButton; }
            set {
                if (value != _bulletTextButton) {
                    _bulletTextButton = value;
                    OnPropertyChanged(nameof(BulletTextButton));
                }
            }
        }
        public ToggleViewModel NumberTextButton
        {
            get { return _numberTextButton; }
            set
            {
                if (value != _numberTextButton)
                {
                    _numberTextButton = value;
                    OnPropertyChanged(nameof(NumberTextButton));
                }
            }
        }
        public ToggleViewModel DropcapTextButton
        {
            get { return _dropcapTextButton; }
            set
            {
                if (value != _dropcapTextButton)
                {
                    _dropcapTextButton = value;
                    OnPropertyChanged(nameof(DropcapTextButton));
                }
            }
        }
        public ToggleViewModel DecreaseIndentButton
        {
            get { return _decreaseIndentButton; }
            set
            {
                if (value != _decreaseIndentButton)
                {
                    _decreaseIndentButton = value;
                    OnPropertyChanged(nameof(DecreaseIndentButton));
                }
            }
        }
        public ToggleViewModel IncreaseIndentButton
        {
            get { return _increaseIndentButton; }
            set
            {
                if (value != _increaseIndentButton)
                {
                    _increaseIndentButton = value;
                    OnPropertyChanged(nameof(IncreaseIndentButton));
                }
            }
        }
        /// <summary>
        /// Each child button's ControlId must equal one of these values, because ItemClicked casts
        /// the clicked ControlId straight to this enum.
        /// </summary>
        public enum BUTTON_ID : uint
        {
            ID_LEFT_ALIGNMENT = 1,
            ID_CENTER_ALIGNMENT = 2,
            ID_RIGHT_ALIGNMENT = 3,
            ID_VERTICAL_ALIGNMENT = 4,
            ID_BULLET_TEXT = 5,
            ID_NUMBERED_TEXT = 6,
            ID_DROPCAP_TEXT = 7,
            ID_DECREASE_INDENT = 8,
            ID_INCREASE_INDENT = 9
        }
        public CommandDelegate OnItemClicked { get; set; }

        public ParagraphButtonsViewModel(uint controlId, INotebookWrapper wrapper) : base(wrapper, controlId)
        {
            // The parameter must be an ElementViewModelBase; anything else makes ItemClicked fail
            // when it reads ControlId.
            OnItemClicked = new CommandDelegate(p => ItemClicked(p));
        }
        /// <summary>
        /// Sends the group's ControlId, the clicked button's id and its checked state as they stand
        /// at click time.
        /// </summary>
        public void ItemClicked(Object itemParam)
        {
            uint ctrlId = (itemParam as ElementViewModelBase).ControlId;
            bool state = GetButtonCheck((BUTTON_ID)ctrlId);
            NotebookWrapper.OnPropertyChanged(ControlId, ctrlId, state);

        }
        /// <summary>
        /// Unknown ids read as false. Every button property must be assigned first, or reading
        /// IsChecked throws.
        /// </summary>
        bool GetButtonCheck(ParagraphButtonsViewModel.BUTTON_ID buttonId)
        {
            bool ret = false;
            switch ((buttonId))
            {
                case ParagraphButtonsViewModel.BUTTON_ID.ID_LEFT_ALIGNMENT:
                    ret = LeftAlignmentButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_CENTER_ALIGNMENT:
                    ret = CenterAlignmentButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_RIGHT_ALIGNMENT:
                    ret = RightAlignmentButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_VERTICAL_ALIGNMENT:
                    ret = VerticalAlignmentButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_BULLET_TEXT:
                    ret = BulletTextButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_NUMBERED_TEXT:
                    ret = NumberTextButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_DROPCAP_TEXT:
                    ret = DropcapTextButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_DECREASE_INDENT:
                    ret = DecreaseIndentButton.IsChecked;
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_INCREASE_INDENT:
                    ret = IncreaseIndentButton.IsChecked;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Any nonzero value turns vertical text on.
        /// </summary>
        public void SetVerticalText(int val)
        {
            VerticalAlignmentButton.IsChecked = val != 0;
        }

        /// <summary>
        /// Turning a button on clears the other two alignments. Turning one off leaves the others
        /// as they are, so all three can end up off. Other ids are ignored.
        /// </summary>
        public void SetAlignment(BUTTON_ID buttonId, bool isOn)
        {
            switch (buttonId)
            {
                case ParagraphButtonsViewModel.BUTTON_ID.ID_LEFT_ALIGNMENT:
                    LeftAlignmentButton.IsChecked = isOn;
                    if (isOn)
                    {
                        CenterAlignmentButton.IsChecked = false;
                        RightAlignmentButton.IsChecked = false;
                    }
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_CENTER_ALIGNMENT:
                    CenterAlignmentButton.IsChecked = isOn;
                    if (isOn)
                    {
                        RightAlignmentButton.IsChecked = false;
                        LeftAlignmentButton.IsChecked = false;
                    }
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_RIGHT_ALIGNMENT:
                    RightAlignmentButton.IsChecked = isOn;
                    if (isOn)
                    {
                        CenterAlignmentButton.IsChecked = false;
                        LeftAlignmentButton.IsChecked = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// This follows the same rule as SetAlignment, applied to the bullet, numbered and drop-cap
        /// buttons.
        /// </summary>
        public void SetBulletText(BUTTON_ID buttonId, bool isOn)
        {
            switch (buttonId)
            {
                case ParagraphButtonsViewModel.BUTTON_ID.ID_BULLET_TEXT:
                    BulletTextButton.IsChecked = isOn;
                    if (isOn)
                    {
                        NumberTextButton.IsChecked = false;
                        DropcapTextButton.IsChecked = false;
                    }
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_NUMBERED_TEXT:
                    NumberTextButton.IsChecked = isOn;
                    if (isOn)
                    {
                        BulletTextButton.IsChecked = false;
                        DropcapTextButton.IsChecked = false;
                    }
                    break;
                case ParagraphButtonsViewModel.BUTTON_ID.ID_DROPCAP_TEXT:
                    DropcapTextButton.IsChecked = isOn;
                    if (isOn)
                    {
                        BulletTextButton.IsChecked = false;
                        NumberTextButton.IsChecked = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// The returned numbers match BUTTON_ID: 5 bullet, 6 numbered, 7 drop cap, and -1 when none
        /// is on. The bullet button wins if several are checked.
        /// </summary>
        public int GetBulletType()
        {
            if (BulletTextButton.IsChecked)
            {
                return 5;
            }
            else if (NumberTextButton.IsChecked)
            {
                return 6;
            }
            else if (DropcapTextButton.IsChecked)
            {
                return 7;
            }
            return -1;
        }
    }
}
