using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;

namespace libAttachments2
{
    public class InsertHyperlink : Form
    {
        private libAttachments2ViewModel _viewModel;

        /// <summary>
        /// The view model supplies the localized text and receives the new link when OK is
        /// accepted.
        /// </summary>
        public InsertHyperlink(libAttachments2ViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent(viewModel);
        }

        /// <summary>
        /// This returns the raw box text whether the dialog ended with OK or Cancel.
        /// </summary>
        public string GetHyperLinkText()
        {
            return hyperLinkTextBox.Text;
        }

        public string GetDisplayNameText()
        {
            return displayNameTextBox.Text;
        }

        #region UIEventHandlers
        private void OnOKbutton_Click(object sender, EventArgs e)
        {
            // An invalid address leaves the dialog open, so the user can correct it after the
            // message.
            if (!ValidateURL(hyperLinkTextBox.Text))
            {
                return;
            }

            // The display name is not checked, so an empty name is passed on as is.
            _viewModel.AddUrlItem(displayNameTextBox.Text, hyperLinkTextBox.Text);
            Close();
        }

        private void OnCancelbutton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void OnUrlDialogClosing(object sender, EventArgs e)
        {
            Close();
        }
        #endregion


        private bool ValidateURL(string url)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                System.Windows.MessageBox.Show(_viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eBadURL));
                return false;
            }
            return true;
        }


    #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox hyperLinkTextBox;
        private System.Windows.Forms.Label hyperLinkLabel;
        private System.Windows.Forms.Label displayNameLabel;
        private System.Windows.Forms.TextBox displayNameTextBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelBtn;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent(libAttachments2ViewModel viewModel)
        {
            this.hyperLinkTextBox = new System.Windows.Forms.TextBox();
            this.hyperLinkLabel = new System.Windows.Forms.Label();
            this.displayNameLabel = new System.Windows.Forms.Label();
            this.displayNameTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.hyperLinkTextBox.Location = new System.Drawing.Point(28, 50);
            this.hyperLinkTextBox.Name = "textBox1";
            this.hyperLinkTextBox.Size = new System.Drawing.Size(540, 22);
            this.hyperLinkTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.hyperLinkLabel.AutoSize = true;
            this.hyperLinkLabel.Location = new System.Drawing.Point(28, 13);
            this.hyperLinkLabel.Name = "label1";
            this.hyperLinkLabel.Size = new System.Drawing.Size(46, 17);
            this.hyperLinkLabel.TabIndex = 1;
            this.hyperLinkLabel.Text = viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eInsertHyperLinkLabel);
            // 
            // label2
            // 
            this.displayNameLabel.AutoSize = true;
            this.displayNameLabel.Location = new System.Drawing.Point(28, 94);
            this.displayNameLabel.Name = "label2";
            this.displayNameLabel.Size = new System.Drawing.Size(46, 17);
            this.displayNameLabel.TabIndex = 2;
            this.displayNameLabel.Text = viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eInsertDisplayNameLabel);
            // 
            // textBox2
            // 
            this.displayNameTextBox.Location = new System.Drawing.Point(28, 138);
            this.displayNameTextBox.Name = "textBox2";
            this.displayNameTextBox.Size = new System.Drawing.Size(540, 22);
            this.displayNameTextBox.TabIndex = 3;
            // 
            // button1
            // 
            this.OKButton.Location = new System.Drawing.Point(397, 207);
            this.OKButton.Name = "button1";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 4;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            //
            // set this would limit key stokes, only pass key enter
            //
            this.AcceptButton = this.OKButton;
            this.OKButton.Click += this.OnOKbutton_Click;
            // 
            // button2
            // 
            this.CancelBtn.Location = new System.Drawing.Point(493, 207);
            this.CancelBtn.Name = "button2";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 5;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += this.OnCancelbutton_Click;
            // 
            // InsertHyperlink
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 253);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.displayNameTextBox);
            this.Controls.Add(this.displayNameLabel);
            this.Controls.Add(this.hyperLinkLabel);
            this.Controls.Add(this.hyperLinkTextBox);
            this.Name = "InsertHyperlink";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = viewModel.GetLocalizedStringForHyperlinkDialog(AttachmentsTabLocalization.StringId.eInsertHyperLinkDialog);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
