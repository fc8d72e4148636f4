// Stand-in for SMARTInkSDK.IOverlay of the maker's overlay SDK library: an SDK client's ink overlay, as the
// office bridge (018) holds it; no member is called.
namespace SMARTInkSDK
{
    public interface IOverlay
    {
    }
}
