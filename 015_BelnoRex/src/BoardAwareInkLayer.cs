using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using DraveZo;
using RalsaTra;
using VellaNia;
using VellaNia.Events;

namespace BelnoRex
{
    /// <summary>
    /// The note's ink layer: an InkLayer that takes the board contacts the note's board-aware
    /// consumer routes to it, asks the note to grow when ink nears an edge, and tells the overlay
    /// manager when the note gains or loses visible ink.
    /// </summary>
    public class BoardAwareInkLayer : UserControl, IContactHandler
    {
        private IOverlayHelper _helper;

        public event ParentWindowResizeNeededHandler BoardAwareInkLayerResizeNeeded;
        public event VisibleInkStateChangeHandler VisibleInkStateChanged;

        public BoardAwareInkLayer()
        {
            MarkerInkLayer = new InkLayer();
            MarkerInkLayer.AllowAcetateToResizeParent = true;
            MarkerInkLayer.OverlayWindowResizeNeeded += MarkerInkLayer_OverlayWindowResizeNeeded;
            MarkerInkLayer.VisibleInkStateChanged += MarkerInkLayer_VisibleInkStateChanged;
            Content = MarkerInkLayer;
        }

        public InkLayer MarkerInkLayer { get; private set; }

        public IToolSource ToolSource { set { MarkerInkLayer.ToolSource = value; } }

        public ISBSDKToolChanger ToolChanger { set { MarkerInkLayer.ToolChanger = value; } }

        public IBoardDataSource BoardDataSource { set { MarkerInkLayer.BoardDataSource = value; } }

        public void SetHelper(IOverlayHelper helper)
        {
            _helper = helper;
        }

        private void MarkerInkLayer_OverlayWindowResizeNeeded(object sender, ParentWindowResizeNeededEventArgs e)
        {
            if (BoardAwareInkLayerResizeNeeded != null)
                BoardAwareInkLayerResizeNeeded(this, e);
        }

        private void MarkerInkLayer_VisibleInkStateChanged(object sender, VisibleInkStateChangedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (_helper != null && window != null)
                _helper.OverlayInkStateChanged(new WindowInteropHelper(window).Handle, e.HasVisibleInk);
            if (VisibleInkStateChanged != null)
                VisibleInkStateChanged(this, e);
        }

        /// <summary>
        /// A press on the note's text box below the layer closes the layer's menus and selection.
        /// </summary>
        public void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MarkerInkLayer.GlobalMouseDown(PointToScreen(e.GetPosition(this)), true);
        }

        public Point InklayerMaxPoint()
        {
            return MarkerInkLayer.InklayerMaxPoint();
        }

        /// <summary>
        /// The note grew by diff toward where; growing west or north moves the ink along so it stays
        /// where it was on screen.
        /// </summary>
        public void SetBoardAwareInkLayerSize(double diff, ExpansionRelativeLocation where)
        {
            MarkerInkLayer.TransformStrokes(where, diff);
        }

        public void ClearAll()
        {
            MarkerInkLayer.ClearAll();
        }

        public void ClearSelection()
        {
            MarkerInkLayer.ClearSelection();
        }

        public void GlobalMouseDown(Point point, bool bIsActualMouseClick)
        {
            MarkerInkLayer.GlobalMouseDown(point, bIsActualMouseClick);
        }

        public bool IsContextMenuShown()
        {
            return MarkerInkLayer.IsContextMenuShown();
        }

        public void Shutdown()
        {
            MarkerInkLayer.OverlayWindowResizeNeeded -= MarkerInkLayer_OverlayWindowResizeNeeded;
            MarkerInkLayer.VisibleInkStateChanged -= MarkerInkLayer_VisibleInkStateChanged;
            MarkerInkLayer.Close();
        }

        #region IContactHandler

        public void OnContactDown(int contactId, Point pt, Size size)
        {
            MarkerInkLayer.InklayerSBInkStart(contactId, TranslatePoint(pt, MarkerInkLayer), size);
        }

        public void OnContactMove(int contactId, Point pt, Size size)
        {
            MarkerInkLayer.InklayerSBInkMove(contactId, TranslatePoint(pt, MarkerInkLayer), size);
        }

        public void OnContactUp(int contactId, Point pt, Size size)
        {
            MarkerInkLayer.InklayerSBInkEnd(contactId, TranslatePoint(pt, MarkerInkLayer), size);
        }

        public void OnRightClick(int contactId, Point pt)
        {
        }

        public bool EnableWindowDrag { get { return false; } }

        public bool ActivateWindowOnDrag { get { return false; } }

        #endregion
    }
}
