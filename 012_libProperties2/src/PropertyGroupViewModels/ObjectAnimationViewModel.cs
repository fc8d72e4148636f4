namespace libProperties2.PropertyGroupViewModels
{
    using System.Collections.Generic;
    using libProperties2.PropertiesTabLocalization;
    using libProperties2.UIEnums;

    /// <summary>
    /// Property group for object animation: type, direction, speed, when it occurs and how it
    /// repeats, each chosen from a combo box.
    /// </summary>
    internal class ObjectAnimationViewModel : ObservableObject, IPropertiesGroupViewModel
    {
        private ComboBoxViewModel _typeComboBox;
        private ComboBoxViewModel _directionComboBox;
        private ComboBoxViewModel _speedComboBox;
        private ComboBoxViewModel _occursComboBox;
        private ComboBoxViewModel _repeatsComboBox;

        /// <summary>
        /// Each setter raises a change notification only when the reference differs.
        /// </summary>
        public ComboBoxViewModel TypeComboBox
        {
            get => this._typeComboBox;
            set
            {
                if (value != this._typeComboBox)
                {
                    this._typeComboBox = value;
                    OnPropertyChanged(nameof(this.TypeComboBox));
                }
            }
        }

        public ComboBoxViewModel DirectionComboBox
        {
            get => this._directionComboBox;
            set
            {
                if (value != this._directionComboBox)
                {
                    this._directionComboBox = value;
                    OnPropertyChanged(nameof(this.DirectionComboBox));
                }
            }
        }

        public ComboBoxViewModel SpeedComboBox
        {
            get => this._speedComboBox;
            set
            {
                if (value != this._speedComboBox)
                {
                    this._speedComboBox = value;
                    OnPropertyChanged(nameof(this.SpeedComboBox));
                }
            }
        }

        public ComboBoxViewModel OccursComboBox
        {
            get => this._occursComboBox;
            set
            {
                if (value != this._occursComboBox)
                {
                    this._occursComboBox = value;
                    OnPropertyChanged(nameof(this.OccursComboBox));
                }
            }
        }

        public ComboBoxViewModel RepeatsComboBox
        {
            get => this._repeatsComboBox;
            set
            {
                if (value != this._repeatsComboBox)
                {
                    this._repeatsComboBox = value;
                    OnPropertyChanged(nameof(this.RepeatsComboBox));
                }
            }
        }

        /// <summary>
        /// Each combo gets its own caption key. All five combos must be non-null, and the table
        /// must hold every key used, or this throws before the remaining captions are set.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            this.TypeComboBox.Name = newStrings[StringId.eObjAnimationType];
            this.DirectionComboBox.Name = newStrings[StringId.eObjAnimationDirection];
            this.SpeedComboBox.Name = newStrings[StringId.eObjAnimationSpeed];
            this.OccursComboBox.Name = newStrings[StringId.eObjAnimationOccurs];
            this.RepeatsComboBox.Name = newStrings[StringId.eObjAnimationRepeats];
        }
    }
}
