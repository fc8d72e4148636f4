using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Image = System.Drawing.Image;
using libInsertLink.InsertLinkLocalization;

namespace libInsertLink
{
    /// <summary>
    /// Interaction logic for LocalFileTab.xaml
    /// </summary>
    public partial class LocalFileTab : UserControl
    {
        private InsertLinkController _controller;

        public LocalFileTab(InsertLinkModel model, InsertLinkController controller)
        {
            DataContext = model;
            InitializeComponent();
            
            // Updating UI
            if (model.LinkURL.StartsWith(@"file://") && !model.LinkURL.StartsWith(@"file://attachments/"))
            {
                FilePathTextBox.Text = model.LinkURL;
                ShortcutRadioButton.IsChecked = true;
            }
        }

        protected void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(FilePathTextBox);
        }
        
        public void OnBrowseButtonClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Multiselect = false;

            // ShowDialog returns bool?, so a null result is treated the same as Cancel.
            if (true == dialog.ShowDialog())
            {
                FilePathTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// The text is returned as typed and is not checked; it may be empty or name a file that
        /// does not exist.
        /// </summary>
        public string GetFilePath()
        {
            return FilePathTextBox.Text;
        }
    }
}
