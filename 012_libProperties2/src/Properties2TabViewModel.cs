using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using libProperties2.PropertiesTabLocalization;
using System.Linq;
using libProperties2.PropertyGroupViewModels;
using System;

namespace libProperties2
{
    /// <summary>
    /// View model for the properties tab, which keeps one group button and one group view model per
    /// PROPTABGROUP value and shows the view model of the selected button.
    /// </summary>
    internal class Properties2TabViewModel : ObservableObject
    {
        private readonly INotebookWrapper _notebookWrapper;
        /// <summary>
        /// Keyed by group so selection, visibility and relabelling can reach a button directly; the
        /// same button objects are also placed in GroupButtons.
        /// </summary>
        private Dictionary<UIEnums.PROPTABGROUP, GroupButton> _groupButtons;
        
        /// <summary>
        /// Lists the buttons in display order: fill, line, text, animation, graphs. Changing this
        /// order only changes how they are shown, not which group each selects.
        /// </summary>
        public ObservableCollection<GroupButton> GroupButtons { get; set; }

        public CommandDelegate OnSaveToolBtnClick { get; set; }

        #region Group View Models
        
        private Dictionary<StringId, string> _stringsDict;
        /// <summary>
        /// Must hold a view model for every key in _groupButtons, because SetSelectedGroup and
        /// ResetLanguage index it with those keys and would throw on a missing one.
        /// </summary>
        private readonly Dictionary<UIEnums.PROPTABGROUP, IPropertiesGroupViewModel> _groupViewModels;

        private IPropertiesGroupViewModel _selectedGroupViewModel;
        public IPropertiesGroupViewModel SelectedGroupViewModel
        {
            get
            {
                return _selectedGroupViewModel;
            }
            set
            {
                if (_selectedGroupViewModel != value)
                {
                    _selectedGroupViewModel = value;
                    OnPropertyChanged("SelectedGroupViewModel");
                }
            }
        }

        private readonly FillEffectsViewModel _fillEffects;

        private readonly LineStyleViewModel _lineStyle;

        private readonly TextStyleViewModel _textStyle;

        private readonly ObjectAnimationViewModel _objectAnimation;

        private readonly GraphSettingsViewModel _graphSettings;

        /// <summary>
        /// Copied from the selected button's visibility when a group is selected, and set to
        /// Collapsed by HideAllGroupButtons.
        /// </summary>
        private Visibility _selectedGroupVisibility;
        public Visibility SelectedGroupVisibility
        {
            get
            {
                return _selectedGroupVisibility;
            }
            set
            {
                if (_selectedGroupVisibility != value)
                {
                    _selectedGroupVisibility = value;
                    OnPropertyChanged("SelectedGroupVisibility");
                }
            }
        }

        #endregion

        /// <summary>
        /// Set from outside through SetSaveToolSettingsButton; ResetLanguage and SaveToolBtnClicked
        /// read it directly and throw if it is still null.
        /// </summary>
        private ToggleViewModel _saveToolSettingsButton;
        public ToggleViewModel SaveToolSettingsButton
        {
            get
            {
                return _saveToolSettingsButton;
            }
            set
            {
                if (value != _saveToolSettingsButton)
                {
                    _saveToolSettingsButton = value;
                    OnPropertyChanged("SaveToolSettingsButton");
                }
            }
        }
        /// <summary>
        /// Buttons start with an empty label; names arrive only through ResetLanguage. The child
        /// view models start with null controls that the Set methods fill in later.
        /// </summary>
        public Properties2TabViewModel(INotebookWrapper wrapper)
        {
            _groupButtons = new Dictionary<UIEnums.PROPTABGROUP, GroupButton>();

            // Each button calls back into SetSelectedGroup with its own group id when it is
            // clicked.
            _groupButtons.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_FILL_EFFECTS, new GroupButton(@"", UIEnums.PROPTABGROUP.PROPTAB_ITEM_FILL_EFFECTS, new Action<UIEnums.PROPTABGROUP>(SetSelectedGroup)));
            _groupButtons.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_LINE_STYLE, new GroupButton(@"", UIEnums.PROPTABGROUP.PROPTAB_ITEM_LINE_STYLE, new Action<UIEnums.PROPTABGROUP>(SetSelectedGroup)));
            _groupButtons.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_TEXT_STYLE, new GroupButton(@"", UIEnums.PROPTABGROUP.PROPTAB_ITEM_TEXT_STYLE, new Action<UIEnums.PROPTABGROUP>(SetSelectedGroup)));
            _groupButtons.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_ANIMATION, new GroupButton(@"", UIEnums.PROPTABGROUP.PROPTAB_ITEM_ANIMATION, new Action<UIEnums.PROPTABGROUP>(SetSelectedGroup)));
            _groupButtons.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_GRAPHS, new GroupButton(@"", UIEnums.PROPTABGROUP.PROPTAB_ITEM_GRAPHS, new Action<UIEnums.PROPTABGROUP>(SetSelectedGroup)));

            GroupButtons = new ObservableCollection<GroupButton>()
            {
_groupButtons[UIEnums.PROPTABGROUP.PROPTAB_ITEM_FILL_EFFECTS],
_groupButtons[UIEnums.PROPTABGROUP.PROPTAB_ITEM_LINE_STYLE],
_groupButtons[UIEnums.PROPTABGROUP.PROPTAB_ITEM_TEXT_STYLE],
_groupButtons[UIEnums.PROPTABGROUP.PROPTAB_ITEM_ANIMATION],
_groupButtons[UIEnums.PROPTABGROUP.PROPTAB_ITEM_GRAPHS]
            };

            _fillEffects = new FillEffectsViewModel();
            _lineStyle = new LineStyleViewModel();
            _textStyle = new TextStyleViewModel();
            _objectAnimation = new ObjectAnimationViewModel();
            _graphSettings = new GraphSettingsViewModel();
            
            // Uses the same five keys as _groupButtons, which keeps the lookups in
            // SetSelectedGroup and ResetLanguage valid.
            _groupViewModels = new Dictionary<UIEnums.PROPTABGROUP, IPropertiesGroupViewModel>();
            _groupViewModels.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_FILL_EFFECTS, _fillEffects);
            _groupViewModels.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_LINE_STYLE, _lineStyle);
            _groupViewModels.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_TEXT_STYLE, _textStyle);
            _groupViewModels.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_ANIMATION, _objectAnimation);
            _groupViewModels.Add(UIEnums.PROPTABGROUP.PROPTAB_ITEM_GRAPHS, _graphSettings);
            
            _notebookWrapper = wrapper;

            OnSaveToolBtnClick = new CommandDelegate((command) => { SaveToolBtnClicked(); });
        }

        /// <summary>
        /// Selects the group and deselects every other button. A hidden button cannot be selected,
        /// so the call does nothing and the current selection stays.
        /// </summary>
        public void SetSelectedGroup(UIEnums.PROPTABGROUP groupId)
        {
            // Throws KeyNotFoundException for a group that has no button, such as
            // PROPTAB_ITEM_DEFAULT.
            if (_groupButtons[groupId].ButtonVisibility != Visibility.Visible)
            {
                return;
            }

            // Exactly one button matches groupId, so the shown view model and its visibility are
            // set once per call.
            foreach (var button in _groupButtons)
            {
                button.Value.IsSelected = button.Value.GroupId == groupId;
                if (button.Value.IsSelected)
                {
                    SelectedGroupViewModel = _groupViewModels[groupId];
                    SelectedGroupVisibility = _groupButtons[groupId].ButtonVisibility;
                }
            }
        }

        /// <summary>
        /// Returns PROPTAB_ITEM_DEFAULT when no button is selected, for example after
        /// HideAllGroupButtons.
        /// </summary>
        public UIEnums.PROPTABGROUP GetSelectedGroup()
        {
            // FirstOrDefault on a dictionary returns a default pair whose Value is null, which the
            // null check below relies on.
            GroupButton button = _groupButtons.FirstOrDefault(b => b.Value.IsSelected).Value;
            if (button != null)
            {
                return button.GroupId;
            }
            return UIEnums.PROPTABGROUP.PROPTAB_ITEM_DEFAULT;
        }
        /// <summary>
        /// Every string id used by the buttons, the group view models and the save button must be
        /// present in newStrings, or the dictionary indexer throws.
        /// </summary>
        public void ResetLanguage(Dictionary<StringId, string> newStrings)
        {
            _stringsDict = newStrings;

            foreach (var button in _groupButtons)
            {
                button.Value.UpdateName(_stringsDict);
                // Each group relabels its own controls, so all of their controls must already be
                // assigned by the Set methods before this runs.
                _groupViewModels[button.Key].ResetLanguage(_stringsDict);
            }

            SaveToolSettingsButton.Name = newStrings[StringId.eSaveToolButton];
        }
        /// <summary>
        /// Shows or hides one group button. If the selected group has become hidden, selection
        /// moves to groupId.
        /// </summary>
        public void SetGroupButtonVisible(UIEnums.PROPTABGROUP groupId, bool show)
        {
            _groupButtons[groupId].ButtonVisibility = show ? Visibility.Visible : Visibility.Collapsed;

            UIEnums.PROPTABGROUP selectedGroup = GetSelectedGroup();
            // Nothing is reselected when no group is selected yet, so showing a button does not
            // select it by itself.
            if (selectedGroup != UIEnums.PROPTABGROUP.PROPTAB_ITEM_DEFAULT && _groupButtons[selectedGroup].ButtonVisibility != Visibility.Visible)
            {
                // When show is false, groupId is the hidden group itself, so SetSelectedGroup
                // returns early and the hidden group stays selected.
                SetSelectedGroup(groupId);
            }
        }

        /// <summary>
        /// Clears the selection too, so GetSelectedGroup returns PROPTAB_ITEM_DEFAULT afterwards.
        /// SelectedGroupViewModel keeps its last value.
        /// </summary>
        public void HideAllGroupButtons()
        {
            foreach(var button in _groupButtons)
            {
                button.Value.ButtonVisibility = Visibility.Collapsed;
                button.Value.IsSelected = false;
            }

            SelectedGroupVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Acts only when the toggle is checked; it notifies the notebook once, then unchecks the
        /// toggle so the button works as a one-shot trigger.
        /// </summary>
        public void SaveToolBtnClicked()
        {
            if (SaveToolSettingsButton.IsChecked)
            {
                // The value 0 is passed with the control id; only the id tells the notebook which
                // action is meant.
                _notebookWrapper.OnPropertyChanged(SaveToolSettingsButton.ControlId, 0);
                SaveToolSettingsButton.IsChecked = false;
            }
        }

        public void SetGraphShowNumbers(ToggleViewModel viewModel)
        {
            _graphSettings.ShowNumbers = viewModel;
        }
        public void SetGraphHorizontalLines(ToggleViewModel viewModel)
        {
            _graphSettings.HorizontalLines = viewModel;
        }
        public void SetGraphVerticalLines(ToggleViewModel viewModel)
        {
            _graphSettings.VerticalLines = viewModel;
        }
        public void SetGraphShowPointLabels(ToggleViewModel viewModel)
        {
            _graphSettings.ShowPointLabels = viewModel;
        }
        public void SetGraphTitle(TextEditViewModel viewModel)
        {
            _graphSettings.Title = viewModel;
        }
        public void SetGraphXLabel(TextEditViewModel viewModel)
        {
            _graphSettings.XLabel = viewModel;
        }
        public void SetGraphXRangeStart(FloatEditViewModel viewModel)
        {
            _graphSettings.XRangeStart = viewModel;
        }
        public void SetGraphXRangeEnd(FloatEditViewModel viewModel)
        {
            _graphSettings.XRangeEnd = viewModel;
        }
        public void SetGraphXRangeInterval(FloatEditViewModel viewModel)
        {
            _graphSettings.XRangeInterval = viewModel;
        }
        public void SetGraphYRangeStart(FloatEditViewModel viewModel)
        {
            _graphSettings.YRangeStart = viewModel;
        }
        public void SetGraphYRangeEnd(FloatEditViewModel viewModel)
        {
            _graphSettings.YRangeEnd = viewModel;
        }
        public void SetGraphYRangeInterval(FloatEditViewModel viewModel)
        {
            _graphSettings.YRangeInterval = viewModel;
        }
        public void SetGraphYLabel(TextEditViewModel viewModel)
        {
            _graphSettings.YLabel = viewModel;
        }
        public void SetFillEffectsTransparencyDragger(TransparencyDraggerViewModel viewModel)
        {
            _fillEffects.TransparencyDragger = viewModel;
        }
        public void SetFillEffectsNoFill(ToggleViewModel viewModel)
        {
            _fillEffects.NoFill = viewModel;
        }
        public void SetFillEffectsSolidFill(SingleColorViewModel viewModel)
        {
            _fillEffects.SolidFill = viewModel;
        }
        public void SetFillEffectsGradientFill(GradientFillViewModel viewModel)
        {
            _fillEffects.GradientFill = viewModel;
        }
        public void SetFillEffectsImagePicker(ImagePickerViewModel viewModel)
        {
            _fillEffects.ImageTexturePicker = viewModel;
        }
        public void SetFillEffectsPatternSelector(BackgroundPatternSelectorViewModel viewModel)
        {
            _fillEffects.PatternFill = viewModel;
        }
        public void SetLineStyleThicknessSelector(ThicknessSelectorViewModel viewModel)
        {
            _lineStyle.ThicknessSelector = viewModel;
        }
        public void SetLineStyleLineColor(SingleColorViewModel viewModel)
        {
            _lineStyle.LineColor = viewModel;
        }
        public void SetLineStylePatternPicker(LinePatternPickerViewModel viewModel)
        {
            _lineStyle.LinePatternPicker = viewModel;
        }
        public void SetLineStyleLineStyleComboBox(ComboBoxViewModel viewModel)
        {
            _lineStyle.LineStyle = viewModel;
        }
        public void SetLineStyleStartCapComboBox(ComboBoxViewModel viewModel)
        {
            _lineStyle.LineStyleStartCap = viewModel;
        }
        public void SetLineStyleEndCapComboBox(ComboBoxViewModel viewModel)
        {
            _lineStyle.LineStyleEndCap = viewModel;
        }
        public void SetFillEffectsFadeInkCheckBox(ToggleViewModel viewModel)
        {
            _fillEffects.FadeCheckBox = viewModel;
        }
        public void SetFillEffectsFadeInkComboBox(ComboBoxViewModel viewModel)
        {
            _fillEffects.FadeComboBox = viewModel;
        }
        public void SetObjectAnimationTypeComboBox(ComboBoxViewModel viewModel)
        {
            _objectAnimation.TypeComboBox = viewModel;
        }
        public void SetObjectAnimationDirectionComboBox(ComboBoxViewModel viewModel)
        {
            _objectAnimation.DirectionComboBox = viewModel;
        }
        public void SetObjectAnimationSpeedComboBox(ComboBoxViewModel viewModel)
        {
            _objectAnimation.SpeedComboBox = viewModel;
        }
        public void SetObjectAnimationOccursComboBox(ComboBoxViewModel viewModel)
        {
            _objectAnimation.OccursComboBox = viewModel;
        }
        public void SetObjectAnimationRepeatsComboBox(ComboBoxViewModel viewModel)
        {
            _objectAnimation.RepeatsComboBox = viewModel;
        }
        public void SetTextStyleLineSpacingCombo(ComboBoxViewModel viewModel)
        {
            _textStyle.LineSpacingCombo = viewModel;
        }
        public void SetTextStyleAddSpaceCheckBox(ToggleViewModel viewModel)
        {
            _textStyle.AddSpaceCheckBox = viewModel;
        }
        public void SetTextStyleTextColor(SingleColorViewModel viewModel)
        {
            _textStyle.TextColor = viewModel;
        }
        /// <summary>
        /// Must be called before the alignment, list and indent button setters below, because they
        /// assign into this object and would throw on null.
        /// </summary>
        public void SetParagraphStyleButtons(ParagraphButtonsViewModel viewModel)
        {
            _textStyle.ParagraphButtons = viewModel;
        }
        public void SetLeftAlignmentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.LeftAlignmentButton = viewModel;
        }
        public void SetCenterAlignmentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.CenterAlignmentButton = viewModel;
        }
        public void SetRightAlignmentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.RightAlignmentButton = viewModel;
        }
        public void SetVerticalAlignmentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.VerticalAlignmentButton = viewModel;
        }
        public void SetBulletTextButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.BulletTextButton = viewModel;
        }
        public void SetNumberTextButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.NumberTextButton = viewModel;
        }
        public void SetDropcapTextButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.DropcapTextButton = viewModel;
        }
        public void SetDecreaseIndentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.DecreaseIndentButton = viewModel;
        }
        public void SetIncreaseIndentButton(ToggleViewModel viewModel)
        {
            _textStyle.ParagraphButtons.IncreaseIndentButton = viewModel;
        }
        /// <summary>
        /// Must be called before the individual font style button setters below, for the same
        /// reason.
        /// </summary>
        public void SetFontStyleButtons(FontStyleButtonsViewModel viewModel)
        {
            _textStyle.FontStyleButtons = viewModel;
        }
        public void SetBoldFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.BoldFontButton = viewModel;
        }
        public void SetItalicFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.ItalicFontButton = viewModel;
        }
        public void SetUnderscoredFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.UnderscoredFontButton = viewModel;
        }
        public void SetCrossedFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.CrossedFontButton = viewModel;
        }
        public void SetSubscriptFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.SubscriptFontButton = viewModel;
        }
        public void SetSuperscriptFontButton(ToggleViewModel viewModel)
        {
            _textStyle.FontStyleButtons.SuperscriptFontButton = viewModel;
        }
        public void SetFontFaceCombo(ComboBoxViewModel viewModel)
        {
            _textStyle.FontFaceCombo = viewModel;
        }
        public void SetFontSizeCombo(ComboBoxViewModel viewModel)
        {
            _textStyle.FontSizeCombo = viewModel;
        }
        public void SetSaveToolSettingsButton(ToggleViewModel viewModel)
        {
            SaveToolSettingsButton = viewModel;
        }
    }
}
