// Stand-in for Microsoft.Office.Interop.Word.Document of the Word interop assembly: named by the plug-in's
// embedded _Application, no member is called.
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
    }
}
