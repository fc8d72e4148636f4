using System.Windows.Controls;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for DragControl.xaml
    /// </summary>
    public partial class DragControl : UserControl
    {
        public DragControl()
        {
            InitializeComponent();
        }

        public event DraveZo.ContactEventHandler ContactDown;
        public event DraveZo.ContactEventHandler ContactMove;
        public event DraveZo.ContactEventHandler ContactUp;

        /// <summary>
        /// Each handler re-raises the button's contact in this control's coordinates, so hosts get
        /// points relative to the DragControl rather than the inner button; contactId and size pass
        /// through unchanged.
        /// </summary>
        private void BoardButton_ContactDown(int contactId, System.Windows.Point pt, System.Windows.Size size)
        {

            // Nothing is raised when no host has subscribed, so a contact with no listener is
            // dropped silently.
            if (this.ContactDown != null)
                this.ContactDown(contactId, dragButton.TranslatePoint(pt, this), size);
        }

        private void BoardButton_ContactMove(int contactId, System.Windows.Point pt, System.Windows.Size size)
        {
            if (this.ContactMove != null)
                this.ContactMove(contactId, dragButton.TranslatePoint(pt, this), size);
        }

        private void BoardButton_ContactUp(int contactId, System.Windows.Point pt, System.Windows.Size size)
        {
            if (this.ContactUp != null)
                this.ContactUp(contactId, dragButton.TranslatePoint(pt, this), size);
        }
    }
}
