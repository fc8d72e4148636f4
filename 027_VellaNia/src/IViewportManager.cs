using System.Runtime.Versioning;
using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// Decides whether screen points fall inside the viewport.
    /// </summary>
    public interface IViewportManager
    {
        #region Methods

        //check to see if point is in viewport (physical device dependent)
        bool InViewPort(Point pt);

        #endregion
    }
}
