using System.Runtime.Versioning;
using System.Windows;

using System.Windows.Media;

namespace VellaNia
{
    /// <summary>
    /// Exposes the spotlight and magnifier trigger of the ink layer.
    /// </summary>
    public interface IInkLayer
    {
        bool HasSpotlightMagnifierListener();

        /// <summary>
        /// A null penColor means no pen color is passed along.
        /// </summary>
        void RaiseSpotlightMagnifierTriggered(bool isSpotlight, int displayNum, Rect rcTargetScreen, Color? penColor);
    }
}
