// Stands in for the native half of this mixed-mode DLL, which is not in this code base: the native annotation
// types and the converter's private state, reached only through pointers, and the destructor bodies that
// release them. Nothing here creates a native object, so there is nothing to release.
namespace NBDocumentWrapper
{
    public struct IAnnotation { }
    public struct IComplexShape { }
    public struct IGroup { }
}

namespace galnolin
{
    public struct GALNOLIN_pimpl { }

    public partial class GALNOLIN
    {
        private unsafe void DestroyImpl()
        {
            _m = null;
        }
    }
}

namespace galnolin.NBDocumentWrapper
{
    public partial class IComplexShape
    {
        private void iag() { }
    }

    public partial class IGroup
    {
        private void ial() { }
    }
}
