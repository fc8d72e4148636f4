using libProperties2.UIEnums;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using libProperties2.PropertiesTabLocalization;

namespace libProperties2
{
    /// <summary>
    /// Bindable model of one group tab button. Each setter raises PropertyChanged only when the
    /// value changes, so assigning the same value causes no refresh.
    /// </summary>
    public class GroupButton : ObservableObject
    {
        private string _buttonName;
        private Visibility _visibility;
        private bool _isSelected;

        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                if (_buttonName != value)
                {
                    _buttonName = value;
                    OnPropertyChanged("ButtonName");
                }
            }
        }
        public Visibility ButtonVisibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    OnPropertyChanged("ButtonVisibility");
                }
            }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public PROPTABGROUP GroupId { get; set; }
        public ICommand ChangeSelectedGroup { get; set; }

        public GroupButton(string buttonName, PROPTABGROUP groupId, Action<PROPTABGROUP> changeSelectedGroup)
        {
            ButtonName = buttonName;
            GroupId = groupId;
            // Execute always passes the id captured here, while CanExecute reads the current
            // GroupId property, so a GroupId of 0 keeps the button disabled.
            ChangeSelectedGroup = new CommandDelegate(command =>
            {
                changeSelectedGroup(groupId);
            },
            prediate => GroupId != 0);
        }

        /// <summary>
        /// Relabels the button after a language switch. Ids outside the five listed groups keep
        /// their current name, and a key missing from stringsDict throws KeyNotFoundException.
        /// </summary>
        public void UpdateName(Dictionary<StringId, string> stringsDict)
        {
            switch (GroupId)
            {
                default: return;
                case PROPTABGROUP.PROPTAB_ITEM_FILL_EFFECTS:
                    ButtonName = stringsDict[StringId.eFillEffects];
                    break;
                case PROPTABGROUP.PROPTAB_ITEM_LINE_STYLE:
                    ButtonName = stringsDict[StringId.eLineStyle];
                    break;
                case PROPTABGROUP.PROPTAB_ITEM_TEXT_STYLE:
                    ButtonName = stringsDict[StringId.eTextStyle];
                    break;
                case PROPTABGROUP.PROPTAB_ITEM_ANIMATION:
                    ButtonName = stringsDict[StringId.eObjectAnimation];
                    break;
                case PROPTABGROUP.PROPTAB_ITEM_GRAPHS:
                    ButtonName = stringsDict[StringId.eGraphSettings];
                    break;
            }//switch
        }
    }
}
