/*
 * Provides the toolbar's pin button: each click flips the pressed bit of the pin state on the
 * window hosting the control, then runs the normal `BoardGrid` click handling. Its square size
 * comes from a size resource, recomputed only on the first call or when the toolbar size changes.
 */
using DraveZo;
using InkToolbars.View.BoardAwareControls;
using System.Windows;
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.Components
{
    /// <summary>
    /// Interaction logic for PinControl.xaml
    /// </summary>
    public partial class PinControl : BoardGrid, ISizingComponent
    {
        DisplayUtils _dispUtils;
        ToolbarSize _size;

        public PinControl()
        {
            InitializeComponent();
        }

        protected override void RaiseClickEvent(Point pt, int pointerId = 0)
        {
            // The pin state is toggled before the base click, so click handlers already see the
            // new state.
            Pin.TogglePinPressed(Window.GetWindow(this));
            base.RaiseClickEvent(pt);
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // A repeat call with the same size, even with a different `DisplayUtils`, keeps the
            // cached values and does nothing.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;
                UpdateComponentSizeInternal();
            }
        }

        /// <summary>
        /// Does nothing until a `DisplayUtils` has been stored by `UpdateComponentSize`.
        /// </summary>
        public void UpdateComponentSizeInternal()
        {
            if (_dispUtils != null)
            {
                this.Width = (double)_dispUtils.GetResource(_size, "doublePushPinImageSize");
                this.Height = this.Width;
            }
        }
    }
}
