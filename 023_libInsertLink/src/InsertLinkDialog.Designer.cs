using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

using libAttachments2;

namespace libInsertLink
{
    partial class InsertLinkDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private Panel? panel1;
        private FlowLayoutPanel? panel1top;
        private Panel? panel1topLeft;
        private Panel? panel1topRight;
        private Panel? panel1bottom;
        private Panel? panel2;
        private Button? helpButton;
        private Button? cancelButton;
        private Button? okButton;
        private Button? removeLinkButton;
        private RadioButton? webPageButton;
        private RadioButton? currentFileButton;
        private RadioButton? localFileButton;
        private RadioButton? attachmentButton;
        private Label? launchLabel;
        private RadioButton? launchIconRadioButton;
        private RadioButton? launchObjectRadioButton;
        private Panel? radioGroupBox;
#pragma warning disable CS8618 // Non-nullable field 'WPFHost' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        private System.Windows.Forms.Integration.ElementHost WPFHost;
#pragma warning restore CS8618 // Non-nullable field 'WPFHost' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

#pragma warning disable CS8618 // Non-nullable field 'WebLinkTab' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        private WebLinkTab WebLinkTab;
#pragma warning restore CS8618 // Non-nullable field 'WebLinkTab' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

#pragma warning disable CS8618 // Non-nullable field 'insertLinkModel' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
InsertLinkModel insertLinkModel;
#pragma warning restore CS8618 // Non-nullable field 'insertLinkModel' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

#pragma warning disable CS8618 // Non-nullable field '_controller' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
        private InsertLinkController _controller;
#pragma warning restore CS8618 // Non-nullable field '_controller' must contain a value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent(InsertLinkController controller)
        {
            this._controller = controller;

            int buttonWidth = GetSideButtonsWidth() + XDip2Pixels(50);

            insertLinkModel.WebAdressLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eWebAddressLabel);
            insertLinkModel.WebAdressHint = controller.GetLocaizedString(InsertLinkLocalization.StringId.eURLHint);
            insertLinkModel.PageSelectionLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.ePageSelectionLabel);
            insertLinkModel.PagePreviewLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.ePagePreviewLabel);
            insertLinkModel.FileLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eFileLabel);
            insertLinkModel.BrowseButtonLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eBrowseLabel);
            insertLinkModel.InsertAsLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eInsertLabel);
            insertLinkModel.ShortcutLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eShortcutLabel);
            insertLinkModel.CopyOfFileLabel = controller.GetLocaizedString(InsertLinkLocalization.StringId.eCopyFileLabel);

            this.panel1 = new Panel();
            this.panel1top = new FlowLayoutPanel();
            this.panel1topLeft = new Panel();
            this.panel1topRight = new Panel();
            this.panel1bottom = new Panel();
            this.panel2 = new Panel();
            this.helpButton = new Button();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.removeLinkButton = new Button();
            this.webPageButton = new RadioButton();
            this.currentFileButton = new RadioButton();
            this.localFileButton = new RadioButton();
            this.attachmentButton = new RadioButton();
            this.launchLabel = new Label();
            this.launchIconRadioButton = new RadioButton();
            this.launchObjectRadioButton = new RadioButton();
            this.radioGroupBox = new Panel();
            this.WPFHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            //
            // panel1top
            //
            this.panel1top.Dock = DockStyle.Top;
            this.panel1top.Height = XDip2Pixels(390);
            this.panel1top.FlowDirection = FlowDirection.LeftToRight;
            this.panel1top.Controls.Add(this.panel1topLeft);
            this.panel1top.Controls.Add(this.panel1topRight);
            //
            // panel1topLeft
            //
            this.panel1topLeft.Height = XDip2Pixels(390);
            this.panel1topLeft.Width = buttonWidth;
            this.panel1topLeft.Padding = new Padding(10, 0, 10, 10);
            this.panel1topLeft.Controls.Add(this.attachmentButton);
            this.panel1topLeft.Controls.Add(this.localFileButton);
            this.panel1topLeft.Controls.Add(this.currentFileButton);
            this.panel1topLeft.Controls.Add(this.webPageButton);
            //
            // panel1topRight
            //
            this.panel1topRight.Width = XDip2Pixels(440);
            this.panel1topRight.Height = XDip2Pixels(390);
            this.WPFHost.Width = panel1topRight.Width;
            this.WPFHost.Height = panel1topRight.Height;
            this.panel1topRight.Controls.Add(this.WPFHost);
            WPFHost.Child = WebLinkTab;
            //
            // panel1bottom
            //
            this.panel1bottom.Dock = DockStyle.Bottom;
            this.panel1bottom.Height = XDip2Pixels(40);
            this.panel1bottom.Width = XDip2Pixels(500);
            this.panel1bottom.Controls.Add(this.launchLabel);
            this.panel1bottom.Controls.Add(this.radioGroupBox);
            this.radioGroupBox.Controls.Add(this.launchObjectRadioButton);
            this.radioGroupBox.Controls.Add(this.launchIconRadioButton);
            this.radioGroupBox.Width= XDip2Pixels(460);
            this.radioGroupBox.Height= XDip2Pixels(38);
            this.radioGroupBox.Left = XDip2Pixels(170);
            //
            // launchLabel
            //
            this.launchLabel.Dock = DockStyle.Left;
            this.launchLabel.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eLaunchLabel);
            this.launchLabel.Width = XDip2Pixels(160);
            this.launchLabel.Padding = new Padding(XDip2Pixels(10), XDip2Pixels(10), 0, 0);
            //
            // launchIconRadioButton
            //
            this.launchIconRadioButton.Dock = DockStyle.Left;
            this.launchIconRadioButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eLaunchRadioButtonIcon);
            this.launchIconRadioButton.Checked = true;
            this.launchIconRadioButton.Width = XDip2Pixels(130);
            //
            // launchObjectRadioButton
            //
            this.launchObjectRadioButton.Dock = DockStyle.Left;
            this.launchObjectRadioButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eLaunchRadioButtonObject);
            this.launchObjectRadioButton.Width = XDip2Pixels(130);
            //
            // panel1
            //
            this.panel1.Location = new Point(12, 12);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Padding = new Padding(15);
            this.panel1.Height = XDip2Pixels(470);
            this.panel1.Name = "panel1";
            this.panel1.Controls.Add(this.panel1top);
            this.panel1.Controls.Add(this.panel1bottom);
            this.panel1.TabIndex = 0;
            //
            // panel2
            //
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Padding = new Padding(15);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(XDip2Pixels(200), XDip2Pixels(53));
            this.panel2.TabIndex = 1;
            //
            // webPageButton
            //
            this.webPageButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.webPageButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.webPageButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.webPageButton.Size = new Size(buttonWidth, XDip2Pixels(95));
            this.webPageButton.Dock = DockStyle.Top;
            Icon icon;
            using (Icon resourceIcon = libInsertLink.Properties.Resources.insert_hyperlink_24x24_icon)
                icon = new Icon(resourceIcon, 24, 24);
            this.webPageButton.Image = icon.ToBitmap();
            icon.Dispose();
            this.webPageButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eWebPageButton);
            this.webPageButton.Click += OnWebPageButtonClick;
            //
            // currentFileButton
            //
            this.currentFileButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.currentFileButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.currentFileButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.currentFileButton.Size = new Size(buttonWidth, XDip2Pixels(95));
            this.currentFileButton.Dock = DockStyle.Top;
            using (Icon resourceIcon = libInsertLink.Properties.Resources.link_to_page_24x24_icon)
                icon = new Icon(resourceIcon, 24, 24);
            this.currentFileButton.Image = icon.ToBitmap();
            icon.Dispose();
            this.currentFileButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.ePageButton);
            this.currentFileButton.Click += OnCurrentFileButtonClick;
            //
            // localFileButton
            //
            this.localFileButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.localFileButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.localFileButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.localFileButton.Size = new Size(buttonWidth, XDip2Pixels(95));
            this.localFileButton.Dock = DockStyle.Top;
            using (Icon resourceIcon = libInsertLink.Properties.Resources.gallery_folder_24x24_icon)
                icon = new Icon(resourceIcon, 24, 24);
            this.localFileButton.Image = icon.ToBitmap();
            icon.Dispose();
            this.localFileButton.BackColor = System.Drawing.Color.Transparent;
            this.localFileButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eFileButton);
            this.localFileButton.Click += OnLocalFileButtonClick;
            //
            // attachmentButton
            //
            this.attachmentButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.attachmentButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.attachmentButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.attachmentButton.Size = new Size(buttonWidth, XDip2Pixels(95));
            this.attachmentButton.Dock = DockStyle.Top;
            using (Icon resourceIcon = Properties.Resources.attachments_24x24_icon)
                icon = new Icon(resourceIcon, 24, 24);
            this.attachmentButton.Image = icon.ToBitmap();
            icon.Dispose();
            this.attachmentButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eAttachmentButton);
            this.attachmentButton.Click += OnAttachmentButtonClick;
            //
            // helpButton
            //
            this.helpButton.Dock = DockStyle.Right;
            this.helpButton.Name = "button1";
            this.helpButton.TabIndex = 2;
            this.helpButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eHelpButton);
            this.helpButton.AutoSize = true;
            this.helpButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += OnHelpButtonClick;
            //
            // cancelButton
            //
            this.cancelButton.Dock = DockStyle.Right;
            this.cancelButton.Name = "button2";
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eCancelButton);
            this.cancelButton.AutoSize = true;
            this.cancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            this.okButton.Dock = DockStyle.Right;
            this.okButton.Name = "button3";
            this.okButton.TabIndex = 4;
            this.okButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eOKButton);
            this.okButton.AutoSize = true;
            this.okButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += OnOKButtonPressed;
            //
            // removeLinkButton
            //
            this.removeLinkButton.Dock = DockStyle.Left;
            this.removeLinkButton.Name = "removeLinkButton";
            this.removeLinkButton.AutoSize = true;
            this.removeLinkButton.TabIndex = 5;
            this.removeLinkButton.Text = controller.GetLocaizedString(InsertLinkLocalization.StringId.eRemoveLink);
            this.removeLinkButton.UseVisualStyleBackColor = true;
            this.removeLinkButton.Click += OnRemoveLinkButtonClick;
            //
            // InsertLinkDialog
            //
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Controls.Add(this.cancelButton);
            this.panel2.Controls.Add(this.helpButton);
            this.panel2.Controls.Add(this.removeLinkButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertLinkDialog";
            this.ShowIcon = false;
            this.Text = "InsertLinkDialog";
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;           
            
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Height = this.panel1.Height + this.panel2.Height + XDip2Pixels(20); // 20: magic number to prevent extra space on dialog's bottom
            this.Width = buttonWidth + this.panel1topRight.Width + XDip2Pixels(70); // 70: magic number to prevent extra space on dialog's right
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
