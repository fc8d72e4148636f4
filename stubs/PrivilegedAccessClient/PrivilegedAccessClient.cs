// Stand-in for the client of the privileged input service (a separate elevated process that
// injects input on the program's behalf). Overlays are handed one by their helper; there is no
// service here, so the client does nothing.
namespace DraveZo
{
    public class PrivilegedAccessClient
    {
    }
}
