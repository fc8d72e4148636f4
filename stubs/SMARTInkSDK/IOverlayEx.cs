// Stand-in for SMARTInkSDK.IOverlayEx of the maker's overlay SDK library: an SDK client's ink overlay, as the
// office bridge (018) holds it; no member is called.
namespace SMARTInkSDK
{
    public interface IOverlayEx
    {
    }
}
