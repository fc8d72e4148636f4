/*
 * Square delete button for an attribution row; AttributionEntry sizes it, copies its height and
 * stores in AssociatedName the name the row would delete.
 */
using DraveZo;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for DeleteAttrElementButton.xaml
    /// </summary>
    public partial class DeleteAttrElementButton : ISizingComponent
    {        
        public DeleteAttrElementButton()
        {
            InitializeComponent();
        }

        #region ISizingComponent

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            if (dispUtils != null)
            {
                var obj = dispUtils.GetResource(size, "doubleAttributionDeleteButtonWidth");
                if (obj != null)
                {
                    Width = (double)obj;
                }
            }
            // Height always follows Width, even when no size resource was found and Width keeps
            // its earlier value.
            Height = Width;
        }

        #endregion


        public string AssociatedName { get; set; }

    }
}
