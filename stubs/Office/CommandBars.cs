// Stand-in for Microsoft.Office.Core.CommandBars of the Office interop assembly: the host's command
// surface, reduced to the two members the add-ins call. The host (or a test) implements it.
namespace Microsoft.Office.Core
{
    public interface CommandBars
    {
        bool GetVisibleMso(string idMso);

        void ExecuteMso(string idMso);
    }
}
