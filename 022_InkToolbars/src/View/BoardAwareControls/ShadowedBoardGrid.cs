/*
 * Extends BoardGrid with a ShadowWidth dependency property, a double that defaults to 0. Each
 * change is routed through the static callback to the virtual OnShadowWidthChanged, so derived
 * grids can react to it.
 */
using System.Windows;
using System.Windows.Controls;
using DraveZo;
using System.Windows.Threading;
using DraveZo.SBSDK;
using System.Windows.Ink;

namespace InkToolbars.View.BoardAwareControls
{
    public class ShadowedBoardGrid : BoardGrid
    {
        public static readonly DependencyProperty ShadowWidthProperty
            = DependencyProperty.Register("ShadowWidth", typeof(double), typeof(ShadowedBoardGrid),
                new UIPropertyMetadata(0.0d, OnShadowWidthPropertyChanged));
        public double ShadowWidth
        {
            get { return (double)GetValue(ShadowWidthProperty); }
            set { SetValue(ShadowWidthProperty, value); }
        }
        private static void OnShadowWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ShadowedBoardGrid).OnShadowWidthChanged(args);
        }
        /// <summary>
        /// The base version ignores the new width; derived grids override this to apply it.
        /// </summary>
        protected virtual void OnShadowWidthChanged(DependencyPropertyChangedEventArgs args)
        {
        }
    }
}
