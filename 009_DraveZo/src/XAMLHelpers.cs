using System.Windows;
using System.Windows.Media;

namespace DraveZo
{
    public static class XAMLHelpers
    {
        /// <summary>
        /// The nearest ancestor of type T (visual tree, else logical tree), or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject obj = child;
            while (obj != null)
            {
                DependencyObject parent = (obj is Visual) ? VisualTreeHelper.GetParent(obj) : null;
                obj = parent ?? LogicalTreeHelper.GetParent(obj);
                if (obj is T)
                    return (T)obj;
            }
            return null;
        }
    }
}
