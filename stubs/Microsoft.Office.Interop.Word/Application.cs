// Stand-in for Microsoft.Office.Interop.Word.Application of the Word interop assembly: the running Word
// as the add-in runtime hands it over; only the member the Word plug-in calls. The host implements it.
namespace Microsoft.Office.Interop.Word
{
    public interface Application
    {
        Microsoft.Office.Core.CommandBars CommandBars { get; }
    }
}
