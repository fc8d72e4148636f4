using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using libAttachments2;
using AttachmentsTabLocalization = libAttachments2.AttachmentsTabLocalization;
using System.Windows.Forms.Integration;
using Microsoft.Win32;



namespace libInsertLink
{
    /// <summary>
    /// Dialog for inserting a link into the current page
    /// </summary>
    public partial class InsertLinkDialog : Form
    {

        /// <summary>
        /// Double pixel value of 96
        /// </summary>
        private const double WINDOWS_DIP_DPI = 96.0;

        public const string PAGE_URL = "page://";
        public const string FILE_URL = "file://";

        private readonly IInsertLinkWrapper _wrapper;

        /// <summary>
        /// InsertLinkDialog constructor
        /// </summary>
        /// <param name="url">URL to highlight</param>
        public InsertLinkDialog(InsertLinkController controller, IInsertLinkWrapper wrapper, string url, int launchType)
        {
             _wrapper = wrapper;
           
            _controller = controller;

            // InitializeComponent writes the localized labels into this model, so it has to exist
            // first.
            insertLinkModel = new InsertLinkModel();
            insertLinkModel.LinkURL = url;

            insertLinkModel.LaunchType = launchType;

            // This must run after _controller is set, because it measures a localized string, and
            // before InitializeComponent, which builds the tabs that read this width from the
            // model.
            insertLinkModel.BrowseButtonWidth = CalculateBrowseButtonWidth();

            InitializeComponent(controller);

            // ATTACHMENT_URL also starts with FILE_URL, so the attachment test must come before
            // the file test or attachment links would open on the local file tab.
            if (url.StartsWith(ATTACHMENT_URL))
            {
                removeLinkButton.Enabled = true;
                attachmentButton.Checked = true;
                OnAttachmentButtonClick(this, null!);
            }
            else if (url.StartsWith(PAGE_URL) || (!url.Contains("://") && !String.IsNullOrEmpty(url))) // If it's a page in the file
            {
                removeLinkButton.Enabled = true;
                currentFileButton.Checked = true;
                OnCurrentFileButtonClick(this, null!);
            }
            else if (url.StartsWith(FILE_URL))
            {
                removeLinkButton.Enabled = true;
                localFileButton.Checked = true;
                OnLocalFileButtonClick(this, null!);
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                removeLinkButton.Enabled = true;
                webPageButton.Checked = true;
                OnWebPageButtonClick(this, null!);
            }
            else
            {
                webPageButton.Checked = true;
                // An empty or unrecognised URL means there is no link yet, so there is nothing to
                // remove.
                removeLinkButton.Enabled = false;
            }

            // Zero keeps the corner icon launch that the designer checks by default; any other
            // value selects launching from the object.
            if (launchType != 0) 
            {
                launchObjectRadioButton.Checked = true;
            }         
        }

        /// <summary>
        /// Handles the removed link button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRemoveLinkButtonClick(object sender, EventArgs e)
        {
            // Removing a link clears the URL and display name and puts the launch mode back to the
            // corner icon. Closing with OK makes the caller apply these cleared values.
            _wrapper.SetLinkUrl("");
            _wrapper.SetDisplayName("");
            _wrapper.SetCornerIconLaunch(true);
            this.DialogResult = DialogResult.OK;
            this.Dispose();
        }

        /// <summary>
        /// Launches help
        /// </summary>
        /// <param name="sender">The help button</param>
        /// <param name="e">event args</param>
        private void OnHelpButtonClick(object sender, EventArgs e)
        {
            string registryPath = @"SOFTWARE\SMART Technologies\Notebook Software\SMART Notebook\Settings";
            string valueName = "DebugCrash";

            using (RegistryKey localMachineKey = Registry.CurrentUser)
            {
                using (RegistryKey registryKey = localMachineKey.OpenSubKey(registryPath))
                {
                    if (registryKey != null)
                    {
                        // Check if the value exists and has the expected type
                        object valueData = registryKey.GetValue(valueName);
                        if (valueData != null && valueData is int)
                        {
                            // The value exists and is an integer, so you can use it
                            int crashType = (int)valueData;

                            // Use the integer value as needed
                            switch (crashType)
                            {
                                case 1:
                                    string where = null;
                                    where.ToString(); // Null pointer dereference
                                    break;
                                case 2:
                                    int[] array = new int[2];
                                    int value = array[5]; // Array out of bounds
                                    break;
                                case 3:
                                    int divisor = int.Parse("0");
                                    int result = 1 / divisor; // Division by zero
                                    break;
                                default:
                                    // any other cases do nothing
                                    break;
                            }
                        }
                    }
                }
            }           

            _wrapper.ShowHelp();
        }

        /// <summary>
        /// Handles the attachment tab button being clicked
        /// </summary>
        /// <param name="sender">attachment tab button</param>
        /// <param name="e">event args</param>
        private void OnAttachmentButtonClick(object sender, EventArgs e)
        {
            okButton.Enabled = true;
            // A new view is built each time the tab is shown, so it reloads the attachment list
            // from the wrapper.
            libAttachments2View attachmentsTab = new libAttachments2View(true);
            attachmentsTab.SetSize(panel1topRight.Width, panel1topRight.Height);

            // Reset localized strings
            libAttachments2ViewModel viewModel = attachmentsTab.GetViewModel();            
            var attachmentStrings = new Dictionary<AttachmentsTabLocalization.StringId, string>();
            attachmentStrings.Add(AttachmentsTabLocalization.StringId.eURL, _controller.GetLocaizedString(InsertLinkLocalization.StringId.eURL));
            attachmentStrings.Add(AttachmentsTabLocalization.StringId.eShortcut, _controller.GetLocaizedString(InsertLinkLocalization.StringId.eShortcut));
            viewModel.ResetLanguage(attachmentStrings);

            _wrapper.GetAttachments(attachmentsTab);
            if(insertLinkModel.LinkURL.StartsWith(ATTACHMENT_URL))
            {
                attachmentsTab.SetSelectedItem(insertLinkModel.LinkURL.Substring(FILE_URL.Length));
            }
            viewModel.ListViewFileName = _controller.GetLocaizedString(InsertLinkLocalization.StringId.eFileName);
            viewModel.ListViewFileSize = _controller.GetLocaizedString(InsertLinkLocalization.StringId.eFileSize);
            WPFHost.Child = attachmentsTab;
        }


        /// <summary>
        /// Creates a WebLinkTab and sets it as the current tab
        /// </summary>
        /// <param name="sender">web link tab button</param>
        /// <param name="e">event args</param>
        private void OnWebPageButtonClick(object sender, EventArgs e)
        {
            WebLinkTab webPageTab = new WebLinkTab(insertLinkModel);
            // On this tab the OK button follows the URL's validity as the tab reports it.
            webPageTab.UrlValidChanged += (object o, WebLinkTab.UrlValidEventArgs args) =>
            {
                this.okButton.Enabled = args.isUrlValid;
            };
            WPFHost.Child = webPageTab;
        }


        /// <summary>
        /// Populates the InsertLinkModel with the pages in the current file, creates a PageInFileTab and sets it as the current tab 
        /// </summary>
        /// <param name="sender">current file tab button</param>
        /// <param name="e">event args</param>
        private void OnCurrentFileButtonClick(object sender, EventArgs e)
        {
            List<String> list = _wrapper.GetPageIDs();
            List<String> titlesList = _wrapper.GetPageTitles();

            insertLinkModel.PagesList = list;
            insertLinkModel.PageTitlesList = titlesList;

            PageInFileTab pageInFileTab = new PageInFileTab(insertLinkModel, _controller);
            WPFHost.Child = pageInFileTab;

            this.okButton.Enabled = true;
        }


        /// <summary>
        /// Creates a LocalFileTab and attaches it to the WPFHost
        /// </summary>
        /// <param name="sender">local file tab button</param>
        /// <param name="e">event args</param>
        private void OnLocalFileButtonClick(object sender, EventArgs e)
        {
            LocalFileTab localFileTab = new LocalFileTab(insertLinkModel, _controller);
            WPFHost.Child = localFileTab;

            this.okButton.Enabled = true;
        }

        /// <summary>
        /// Handles the ok button being clicked
        /// </summary>
        /// <param name="sender">ok button</param>
        /// <param name="e">event args</param>
        private void OnOKButtonPressed(object sender, EventArgs e)
        {
            // The tab hosted in WPFHost decides how OK is handled. When a handler returns false,
            // the method returns early, so the dialog stays open for the user to correct the
            // input.
            if (WPFHost.Child is WebLinkTab)
            {
                WebLinkTab? webLinkTab = WPFHost.Child as WebLinkTab;
                if (!HandleOKForWebTab(webLinkTab!))
                {
                    return;
                }
            }
            else if (WPFHost.Child is PageInFileTab)
            {
                PageInFileTab pageInFileTab = (WPFHost.Child as PageInFileTab)!;
                if (!HandleOKForLocalPageTab(pageInFileTab!))
                {
                    return;
                }
            }
            else if (WPFHost.Child is LocalFileTab)
            {
                LocalFileTab? localFileTab = (WPFHost.Child as LocalFileTab);
                if (!HandleOKForFileTab(localFileTab!))
                {
                    return;
                }
            }
            else if (WPFHost.Child is libAttachments2View)
            {
                libAttachments2View attachmentTab = (WPFHost.Child as libAttachments2View)!;
                if (!HandleOKForAttachmentTab(attachmentTab!))
                {
                    return;
                }
            }

            // The result is set before Dispose so the caller still sees OK once the form is gone.
            this.DialogResult = DialogResult.OK;
            this.Dispose();
        }

        public const string ATTACHMENT_URL = "file://attachments/";
        private bool HandleOKForAttachmentTab(libAttachments2View attachmentTab)
        {
            string name = attachmentTab.GetSelectedItemKeyName();
            string id = attachmentTab.GetViewModel().GetItemIdByName(name);
           
            // An empty name means no attachment is selected, so nothing is written to the wrapper.
            if(!String.IsNullOrEmpty(name))
            {
                _wrapper.SetLinkUrl(FILE_URL + id);
                _wrapper.SetDisplayName(attachmentTab.GetSelectedItemDisplayName());
                _wrapper.SetCornerIconLaunch(launchIconRadioButton.Checked ? true : false);
                return true;
            }            
            return false;
        }

        private bool HandleOKForWebTab(WebLinkTab webTab)
        {
            string url = webTab.urlTextBox.Text;
            string newUrl;
            bool success = MakeValidURL(url, out newUrl);
            if (!success)
            {
                return false;
            }
            
            _wrapper.SetLinkUrl(newUrl);
            _wrapper.SetDisplayName(newUrl);
            _wrapper.SetCornerIconLaunch(launchIconRadioButton.Checked ? true : false);
            return true;
        }

        private bool HandleOKForLocalPageTab(PageInFileTab pageTab)
        {
            string link = pageTab.GetSelectedPage();
            _wrapper.SetLinkUrl(link);
            _wrapper.SetDisplayName(pageTab.GetSelectedPageTitle());
            _wrapper.SetCornerIconLaunch(launchIconRadioButton.Checked ? true: false);
            return true;
        }

        private bool HandleOKForFileTab(LocalFileTab fileTab)
        {
            // An empty path keeps the dialog open without a message.
            if (String.IsNullOrEmpty(fileTab.FilePathTextBox.Text))
            {
                return false;
            }

            string filePath = fileTab.FilePathTextBox.Text;
            if (filePath.StartsWith(FILE_URL))
            {
                filePath = filePath.Substring(FILE_URL.Length);
            }

            // A path that does not exist keeps the dialog open, and no copy or shortcut is
            // created.
            if (!_wrapper.FileExist(filePath))
            {
                return false;
            }
            
            // The checked copy option embeds a copy of the file; otherwise only a shortcut to the
            // path is added.
            if (fileTab.CopyRadioButton.IsChecked.Value)
            {
                _wrapper.AddCopyOfFile(filePath);
            }
            else
            {
                _wrapper.AddShortcut(filePath);
            }

            _wrapper.SetLinkUrl(InsertLinkDialog.FILE_URL + filePath);
            _wrapper.SetDisplayName(System.IO.Path.GetFileName(filePath));

            _wrapper.SetCornerIconLaunch(launchIconRadioButton.Checked ? true : false);
            return true;
        }

        private bool MakeValidURL(string url, out string newUrl)
        {
            // Make the url valid, or make it an empty string
            string makeValidUrl = _wrapper.MakeValidUrl(url);
            // The wrapper returns an empty string for a URL it cannot repair. The message box is
            // the only feedback, and the dialog stays open.
            if (String.IsNullOrEmpty(makeValidUrl))
            {
                System.Windows.MessageBox.Show(_controller.GetLocaizedString(InsertLinkLocalization.StringId.eBadURL));
                newUrl = "";
                return false;
            }

            newUrl = makeValidUrl;
            return true;
        }



        /// <summary>
        /// Returns the width of the widest of the four side button labels in the default font,
        /// truncated to whole pixels. The designer adds 50 DIP to this to size the side buttons.
        /// </summary>
        private int GetSideButtonsWidth()
        {
            int buttonWidth;

            using (Graphics g = this.CreateGraphics())
            {
                Font font = System.Drawing.SystemFonts.DefaultFont;
                SizeF webFilesLabelSize = g.MeasureString(_controller.GetLocaizedString(InsertLinkLocalization.StringId.eWebPageButton), font);

                float[] array = new float[3];
                array[0] = g.MeasureString(_controller.GetLocaizedString(InsertLinkLocalization.StringId.ePageButton), font).Width;
                array[1] = g.MeasureString(_controller.GetLocaizedString(InsertLinkLocalization.StringId.eFileButton), font).Width;
                array[2] = g.MeasureString(_controller.GetLocaizedString(InsertLinkLocalization.StringId.eAttachmentButton), font).Width;

                // Find the widest label
                foreach (float value in array)
                {
                    if (webFilesLabelSize.Width < value)
                    {
                        webFilesLabelSize.Width = value;
                    }
                }                               

                buttonWidth = (int)webFilesLabelSize.Width;
            }

            return buttonWidth;

        }




        private int CalculateBrowseButtonWidth()
        {
            using (Graphics g = this.CreateGraphics())
            {
                Font font = System.Drawing.SystemFonts.DefaultFont;
                SizeF labelSize = g.MeasureString(_controller.GetLocaizedString(InsertLinkLocalization.StringId.eBrowseLabel), font);
                // The 10 extra pixels are not scaled by DPI.
                return (int)labelSize.Width + 10;   // 10: Extra space
            }
        }

        /// <summary>
        /// Convert a number of pixels for a horizontal (x) length from Windows 
        /// 'device independent pixels' (1 dip = 1/96in)
        /// </summary>
        /// <param name="xDip">horizontal length</param>
        /// <returns>number of pixels</returns>
        private static int XDip2Pixels(double xDip)
        {
            // The screen device context gives the desktop DPI, so this works before the form has a
            // handle.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // For example, 50 DIP at 144 DPI gives 50 / 96 * 144 = 75 pixels. The cast
                // truncates, so 390 DIP at 120 DPI gives 487, not 488.
                return (int)(xDip / WINDOWS_DIP_DPI * graphics.DpiX);
            }

        }
    }
}
