using DraveZo;
using DraleRix;
using SMARTDocumentViewerControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace RenriRel
{
    /// <summary>
    /// Interaction logic for StyledMessageBox.xaml
    /// </summary>
    public partial class StyledMessageBox : DPIAwareWindow
    {
        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);
        private const int GWL_STYLE = -16; //hex constant for style changing
        private const uint WS_SYSMENU = 0x00080000; //window with a system menu

        public StyledMessageBox(Window owner, string translatedTitle, string translatedMessageText)
        {
            // add our specific resource dictionary
            var docViewerDict = XAMLHelpers.GetDictionary("SMARTDocumentViewerControl", "SMARTViewerCorp", false);
            // This is merged before InitializeComponent so the resources referenced by the XAML
            // are present when it is parsed. When the dictionary is not found, the default
            // resources apply.
            if (docViewerDict != null) { Resources.MergedDictionaries.Add(docViewerDict); }
            
            // continue as usual
            Owner = owner;
            InitializeComponent();
            TranslateContents(translatedTitle, translatedMessageText);
        }

        void TranslateContents(string translatedTitle, string translatedMessageText)
        {
            // checks to see if the language selected requires RTL support, if so toggles the FlowDirection
            bool isRTL = LocalizationUtils.GetInstance().CheckLangRtoL();
            FlowDirection = (isRTL) ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            Title = translatedTitle;
            lblMessage.Text = translatedMessageText;
            btnOK.Content = StringConstants.STR_OK;
            btnCancel.Content = StringConstants.STR_CANCEL;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true. Cancel
            // relies on IsCancel and yields false.
            DialogResult = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            //remove system menu
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // The window handle exists only from OnSourceInitialized on. Clearing WS_SYSMENU here
            // removes the caption's icon menu and close button, so the dialog is answered through
            // OK or Cancel.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            base.OnSourceInitialized(e);
        }
    }
}
