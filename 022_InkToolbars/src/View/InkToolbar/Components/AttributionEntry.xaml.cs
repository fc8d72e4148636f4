/*
 * One selectable row in an attribution list, showing a name and a delete button. The owner calls
 * SelectOnMatch with the current name to set IsSelected, and each IsSelected change raises
 * IsSelectedChanged and restyles the row. Styling needs DisplayUtils, so nothing is painted until
 * UpdateComponentSize has run once. A default entry stands for an empty name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for AttributionEntry.xaml
    /// </summary>
    public partial class AttributionEntry : UserControl, ISizingComponent
    {
        #region Properties

        private bool _includeDeleteButton = true;

        #endregion
        public AttributionEntry(string name, bool bAddDeleteButton, bool isDefaultButton = false)
        {
            _isDefaultButton = isDefaultButton;
            InitializeComponent();
            // Null or whitespace names become an empty string, so tbName.Text is never null when
            // SelectOnMatch compares it.
            tbName.Text = String.IsNullOrWhiteSpace(name) ? "" : name;
            // The delete button carries the name it would delete; the default entry gives it an
            // empty one.
            btnDelete.AssociatedName = (isDefaultButton) ? "" : tbName.Text;
            _includeDeleteButton = bAddDeleteButton;
            SetSelectedStyle();
        }

        public string Text { get { return (_isDefaultButton) ? "" : tbName.Text; } }


        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Restyling runs only on the first call or when the toolbar size changes; a repeat
            // call with the same size does nothing.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;
                tbName.Style = (Style)_dispUtils.GetResource(_size, "AttributionPanelNameStyle");
                btnDelete.UpdateComponentSize(dispUtils, size);
                this.SetSelectedStyle();
                // The row height follows the delete button, so the button has to be sized first.
                this.Height = btnDelete.Height;
            }
        }

        private void SetSelectedStyle()
        {
            if (_dispUtils != null)
            {
                this.Background = (IsSelected)
                    ? (System.Windows.Media.Brush)_dispUtils.GetResource(_size, "TrayPanelTabDarkBrush")
                    : (System.Windows.Media.Brush)_dispUtils.GetResource(_size, "TrayPanelBackgroundBrush");
                // The delete button shows only when the row is selected and was built with
                // bAddDeleteButton set.
                btnDelete.Visibility = (IsSelected && _includeDeleteButton) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        internal bool SelectOnMatch(string name)
        {
            // A non-default entry compares its text case-insensitively, so an entry "Abc" is
            // selected by "ABC"; setting IsSelected fires the change callback and restyles the
            // row.
            if (_isDefaultButton)
                IsSelected = String.IsNullOrWhiteSpace(name); // this one is matched if the name passed in is blank
            else
                IsSelected = tbName.Text.Equals(name, StringComparison.InvariantCultureIgnoreCase);
            return IsSelected;
        }

        private bool _isDefaultButton;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AttributionEntry), new UIPropertyMetadata(false, OnIsSelectedPropertyChanged));


        public event DependencyPropertyChangedEventHandler IsSelectedChanged;

        protected virtual void OnIsSelectedChanged(DependencyPropertyChangedEventArgs args)
        {
            if (this.IsSelectedChanged != null)
                this.IsSelectedChanged(this, args);

            this.SetSelectedStyle();
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AttributionEntry).OnIsSelectedChanged(args);
        }

        #endregion

    }
}
