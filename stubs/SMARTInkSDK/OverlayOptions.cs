// Stand-in for SMARTInkSDK.OverlayOptions of the maker's overlay SDK library: flags an SDK client
// passes to configure an overlay.
using System;

namespace SMARTInkSDK
{
    [Flags]
    public enum OverlayOptions
    {
        DisableSelection = 0x01,
        OverlayNoDrag = 0x02,
        StampTraceOnly = 0x04,
        CustomTraceOnly = 0x08,
        FullTraceThreshold = 0x10,
        SwipeGesturesOnly = 0x20
    }
}
