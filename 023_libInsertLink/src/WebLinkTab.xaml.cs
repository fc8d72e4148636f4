using System;
using System.Windows;
using System.Windows.Controls;

namespace libInsertLink
{
    /// <summary>
    /// Interaction logic for WebLinkTab.xaml
    /// </summary>
    public partial class WebLinkTab : UserControl
    {
        public event EventHandler<UrlValidEventArgs> UrlValidChanged;

        public WebLinkTab(InsertLinkModel model)
        {
            DataContext = model;
            InitializeComponent();

            // A stored link is shown only if it is a web address, so page and file links are not
            // prefilled here.
            if (!string.IsNullOrEmpty(model.LinkURL) && ValidateUrl(model.LinkURL))
            {
                urlTextBox.Text = model.LinkURL;
            }

            // The handler is attached after prefilling, so the prefilled text does not raise
            // UrlValidChanged; listeners only hear about edits.
            urlTextBox.TextChanged += UrlTextBox_TextChanged;
        }

        private void UrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UrlValidChanged?.Invoke(this, new UrlValidEventArgs() { isUrlValid = ValidateUrl(urlTextBox.Text)});
        }

        public class UrlValidEventArgs : EventArgs
        {
            public bool isUrlValid { get; set; }
        }

        private bool ValidateUrl(string url)
        {
            return url.StartsWith(@"http://") || url.StartsWith(@"https://");
        }

        protected void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Input.Keyboard.Focus(urlTextBox);
        }
    }
}
