// Stand-in for Microsoft.Office.Core.MsoTriState of the Office interop assembly (the two values used).
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
    }
}
