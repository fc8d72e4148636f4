using System.Runtime.Versioning;

namespace VellaNia
{
    /// <summary>
    /// Interface that InkLayer will call into the OverlayReader
    /// </summary>
    public interface IOverlayAccessor
    {
        #region Properties

        bool LayerTransparency { get; set; }

        InkLayer InkLayer { get; }

        #endregion
    }
}
