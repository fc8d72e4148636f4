using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using libProperties2;

internal partial class Module1
{
    internal unsafe static int memcpy_s(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        int result;
        // Zero bytes succeed even when either pointer is null. The checks run in this order, so a
        // null destination is reported before a null source or a size mismatch.
        if (_SourceSize == 0U)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *Module1._errno() = 22;
            // EINVAL (22) for a null pointer is both stored in errno and returned.
            Module1._invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null)
        {
            *Module1._errno() = 22;
            Module1._invalid_parameter_noinfo();
            result = 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *Module1._errno() = 34;
            // ERANGE (34) when the destination is too small; the destination is not written.
            Module1._invalid_parameter_noinfo();
            result = 34;
        }
        else
        {
            // memmove, so overlapping ranges are allowed.
            Module1.memmove(_Destination, _Source, _SourceSize);
            result = 0;
        }
        return result;
    }

    internal static void AfxThrowProxyOleException(int hr)
    {
        // E_OUTOFMEMORY becomes a memory exception. AfxThrowMemoryException throws, so the OLE
        // exception below is raised only for other HRESULTs.
        bool flag = hr == -2147024882;
        if (flag)
        {
            Module1.AfxThrowMemoryException();
        }
        Module1.AfxThrowOleException(hr);
    }

    internal unsafe static ATL.ATLSTRINGRESOURCEIMAGE* LoadStringResourceImpl(HINSTANCE__* hInstance, uint id)
    {
        // String tables are stored in blocks of 16 under resource type 6 (RT_STRING), and the
        // block number is id/16 + 1. Example: id 35 lives in block 3.
        HRSRC__* hrsrc = Module1.FindResourceW(hInstance, (ushort)((id >> 4) + 1U), 6);
        ATL.ATLSTRINGRESOURCEIMAGE* result;
        if (hrsrc == null)
        {
            result = null;
        }
        else
        {
            result = Module1.LoadStringResourceImpl(hInstance, hrsrc, id);
        }
        return result;
    }

    /// <summary>
    /// Sets up the shared empty string: reference count 2, both lengths 0 and a zero terminator.
    /// Because the count is above 1, GetBuffer always treats it as shared, so a write forks away
    /// from it.
    /// </summary>
    internal unsafe static ATL.CNilStringData* DataNull(ATL.CNilStringData* ptrLhs)
    {
        *(int*)ptrLhs = 0;
        *(int*)((nint)ptrLhs + 12) = 2;
        *(int*)((nint)ptrLhs + 4) = 0;
        *(int*)((nint)ptrLhs + 8) = 0;
        *(short*)((nint)ptrLhs + 16) = 0;
        *(short*)((nint)ptrLhs + 18) = 0;
        return ptrLhs;
    }

    internal unsafe static int _vswprintf_l(char* pszFormat, sbyte* args)
    {
        long options = *(long*)Module1.__local_stdio_printf_options();
        int num = Module1.__stdio_common_vswprintf((ulong)(options | 6L), 0, 0U, pszFormat, 0, args);
        // Negative CRT results are normalized to -1.
        return (num < 0) ? -1 : num;
    }

    internal unsafe static void _Strcpy_s(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        // -1 asks for the source length to be measured; a null source is measured as 0.
        bool flag = nSrcLength == -1;
        if (flag)
        {
            bool flag2 = pszSrc == null;
            int num;
            if (flag2)
            {
                num = 0;
            }
            else
            {
                char* ptr = pszSrc;
                bool flag3 = *(short*)pszSrc != 0;
                if (flag3)
                {
                    do
                    {
                        ptr += 2 / sizeof(char);
                    }
                    while (*(short*)ptr != 0);
                }
                num = (int)(ptr - pszSrc);
            }
            // +1 also copies the terminating null. Example: "abc" gives nSrcLength 4.
            nSrcLength = num + 1;
        }
        int error = Module1.wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength);
        // 80 is accepted like 0. 12 becomes a memory exception, and every other error becomes an
        // invalid-argument exception.
        if (error == 0 || error == 80)
        {
            return;
        }
        if (error == 12)
        {
            Module1.AfxThrowMemoryException();
        }
        Module1.AfxThrowInvalidArgException();
    }

    internal unsafe static void RegisterExitHandler1()
    {
        // Handlers go on the CRT's managed atexit list and run at module teardown in reverse order
        // of registration.
        Module1._atexit_m((delegate*<void>)(&ExitHandler1));
    }

    internal static void _Shuffle()
    {
    }

    internal unsafe static void _Forced_barrier(ATL.CAtlStringMgr* pThis)
    {
    }

    internal unsafe static void _Decref(std._Ref_count_base* _This)
    {
    }

    internal unsafe static void ReleaseSharedCount(boost.detail.shared_count* p)
    {
        // Offset 0 holds the count pointer; 0 means empty, and nothing is released.
        uint num = (uint)(*(int*)p);
        bool flag = num != 0U;
        if (flag)
        {
            Module1.ReleaseBoostCount(num);
        }
    }

    internal unsafe static uint ToWin32(Gdiplus.Color* _This)
    {
        uint num = (uint)(*(int*)_This);
        // Reorders GDI+ ARGB (0xAARRGGBB) into a Win32 COLORREF (0x00BBGGRR), dropping alpha.
        // Example: 0xFF112233 becomes 0x00332211.
        return (num >> 8 & 255U | (num & 255U) << 8) << 8 | (num >> 16 & 255U);
    }

    internal unsafe static void RegisterExitHandler2()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler2));
    }

    internal unsafe static void RegisterExitHandler3()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler3));
    }

    internal unsafe static void RegisterExitHandler4()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler4));
    }

    internal unsafe static void RegisterExitHandler5()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler5));
    }

    internal unsafe static void RegisterExitHandler6()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler6));
    }

    internal unsafe static void RegisterExitHandler7()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler7));
    }

    internal unsafe static void RegisterExitHandler8()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler8));
    }

    internal unsafe static void RegisterExitHandler9()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler9));
    }

    internal unsafe static void RegisterExitHandler10()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler10));
    }

    internal unsafe static void RegisterExitHandler11()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler11));
    }

    internal unsafe static void RegisterExitHandler12()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler12));
    }

    internal unsafe static void RegisterExitHandler13()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler13));
    }

    internal unsafe static void RegisterExitHandler14()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler14));
    }

    internal unsafe static void RegisterExitHandler15()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler15));
    }

    internal unsafe static void RegisterExitHandler16()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler16));
    }

    internal unsafe static void RegisterExitHandler17()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler17));
    }

    internal static void InitPi()
    {
        // acos(-1) gives pi at double precision.
        Module1._pi = Math.Acos(-1.0);
    }

    /// <summary>
    /// Reads _pi, so InitPi must run first.
    /// </summary>
    internal static void InitDoublePi()
    {
        Module1._DPi = Module1._pi * 2.0;
    }

    internal static void InitHalfPi()
    {
        Module1._hDPi = Module1._pi * 0.5;
    }

    internal static void InitFloatPi()
    {
        Module1._fltPi = (float)Module1._pi;
    }

    /// <summary>
    /// Narrowed from _DPi, so InitDoublePi must run first.
    /// </summary>
    internal static void InitFloatDoublePi()
    {
        Module1._fltDPi = (float)Module1._DPi;
    }

    /// <summary>
    /// Narrowed from _hDPi, so InitHalfPi must run first.
    /// </summary>
    internal static void InitFloatHalfPi()
    {
        Module1._fltHDPi = (float)Module1._hDPi;
    }

    internal unsafe static void _Tidy(CFontInfo* _This)
    {
        // The font name string is held at offset 24.
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)((nint)_This + 24) - 16));
    }

    internal unsafe static void RegisterExitHandler18()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler18));
    }

    internal unsafe static void RegisterExitHandler19()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler19));
    }

    internal unsafe static void RegisterExitHandler20()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler20));
    }

    internal unsafe static void RegisterExitHandler21()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler21));
    }

    internal unsafe static void ReleaseSharedPtr(boost.SharedPtr* p)
    {
        // The count pointer sits at offset 4, after the stored object pointer; an empty pointer
        // has 0 there.
        uint num = (uint)(*(int*)((nint)p + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.ReleaseBoostCount(num);
        }
    }

    /// <summary>
    /// Same layout as the boost overload, released through the std count.
    /// </summary>
    internal unsafe static void ReleaseSharedPtr(std.FontInfoPtr* p)
    {
        uint num = (uint)(*(int*)((nint)p + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.ReleaseStdCount(num);
        }
    }

    internal unsafe static void ReleaseSharedPtr(std.PropPtr* p)
    {
        uint num = (uint)(*(int*)((nint)p + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.ReleaseStdCount(num);
        }
    }

    internal unsafe static void FreeCharBuffer(msclr.interop.details.CharBuffer* p)
    {
        Module1.DeleteArray(*(int*)p);
    }

    internal unsafe static void DestroyObjectVector(std.ObjectVector* p)
    {
        Module1.TidyObjectVector(p);
    }

    internal unsafe static void DestroyScopedPtr(boost.ScopedPtr* p)
    {
        Module1.delete(*(void**)p, 4U);
    }

    internal unsafe static void DestroyScopedPtr(boost.ScopedLockPtr* p)
    {
        Module1.delete(*(void**)p, 4U);
    }

    internal unsafe static void DestroyIntVector(std.IntVector* p)
    {
        Module1.TidyIntVector(p);
    }

    internal unsafe static void DestroyValue(platform.data_types.Value* p)
    {
    }

    internal unsafe static void DestroyString(ATL.CAtlStringW* p)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)p - 16));
    }

    internal unsafe static void DestroyString(ATL.CStringW* p)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)p - 16));
    }

    internal unsafe static char* GetString(ATL.CSimpleStringW* p)
    {
        return *(char**)p;
    }

    internal unsafe static void DestroyAllocator(std.CharAllocator* p)
    {
    }

    /// <summary>
    /// Allocates room for _Newcapacity ints and sets the first, last and end pointers. The three
    /// fields are zeroed first, so the vector is empty when zero is requested or the allocation
    /// throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool BuyIntVector(std.IntVector* p, uint _Newcapacity)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        if (_Newcapacity == 0U)
        {
            return false;
        }
        // 1073741823 is the largest count whose byte size (count*4) fits in 32 bits.
        if (_Newcapacity > 1073741823U)
        {
            Module1.ThrowVectorTooLong();
        }
        // Last starts equal to first (size 0), and end marks capacity. Example: capacity 10 puts
        // end 40 bytes after first.
        int* first = Module1.AllocateInts((std.IntAllocator*)p, _Newcapacity);
        *(int**)p = first;
        *(int**)((nint)p + 4) = first;
        *(int**)((nint)p + 8) = (int*)((nint)first + (int)_Newcapacity * 4);
        return true;
    }

    internal unsafe static void DestroyBuffer(std.WideString._Bxty* p)
    {
    }

    internal unsafe static uint GetMaxSize(std.CharAllocatorTraits* p)
    {
        return 2147483647U;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CheckImplicitLoad(ATL.CAtlStringW* p, void* pv)
    {
        bool result = false;
        // A non-null value with nothing above the low 16 bits is a resource ID passed as a
        // pointer, not a string address.
        if (pv != null && ((nint)pv & -65536) == 0)
        {
            uint nID = (ushort)(nint)pv;
            HINSTANCE__* hInstance = Module1.FindStringResourceInstance(nID, 0);
            if (hInstance != null)
            {
                Module1.LoadResourceString(p, hInstance, nID);
            }
            // True even if no module holds the ID, so the caller never dereferences pv as a
            // string; the string is then left unchanged.
            result = true;
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool CheckImplicitLoad(ATL.CStringW* p, void* pv)
    {
        bool result = false;
        if (pv != null && ((nint)pv & -65536) == 0)
        {
            uint nID = (ushort)(nint)pv;
            HINSTANCE__* hInstance = Module1.FindStringResourceInstance(nID, 0);
            if (hInstance != null)
            {
                Module1.LoadResourceString(p, hInstance, nID);
            }
            // Same rule as the CAtlStringW overload: a small integer is always claimed as a
            // resource ID.
            result = true;
        }
        return result;
    }

    internal unsafe static void DestroyString(ATL.CSimpleStringA* p)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)p - 16));
    }

    internal unsafe static char* GetBuffer(ATL.CSimpleStringW* p, int nLength)
    {
        if (nLength < 0)
        {
            // A negative length is rejected as E_INVALIDARG before the header is touched.
            Module1.AfxThrowProxyOleException(-2147024809);
        }
        // The CStringData header sits 16 bytes before the character pointer: +4 data length, +8
        // allocated length, +12 reference count.
        ATL.CStringData* data = (ATL.CStringData*)(*(nint*)p - 16);
        // The OR is negative when the reference count is above 1 (shared buffer, must be copied)
        // or the allocation is smaller than nLength. Example: refs 1, alloc 10, nLength 12 gives 0
        // | -2, so the buffer is prepared.
        if ((1 - *(int*)((nint)data + 12) | *(int*)((nint)data + 8) - nLength) < 0)
        {
            Module1.PrepareWrite2(p, nLength);
        }
        return *(char**)p;
    }

    internal unsafe static void DestroyString(ATL.CSimpleStringW* p)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)p - 16));
    }

    internal unsafe static int* AllocateInts(std.IntAllocator* p, uint _Count)
    {
        uint bytes = _Count << 2;
        void* block;
        // Counts above 1073741823 would overflow count*4, so uint.MaxValue is requested, which
        // cannot succeed.
        if (1073741823U < _Count)
        {
            block = Module1.AllocateAligned(uint.MaxValue);
        }
        else if (bytes >= 4096U)
        {
            block = Module1.AllocateAligned(bytes);
        }
        else if (bytes != 0U)
        {
            block = Module1.@new(bytes);
        }
        else
        {
            // A zero count yields null and allocates nothing.
            block = null;
        }
        return (int*)block;
    }

    internal unsafe static void PrepareWrite2(ATL.CSimpleStringW* p, int nLength)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(nint*)p - 16);
        int nOldLength = *(int*)((nint)data + 4);
        // The buffer never shrinks below the current length, so existing contents survive the fork
        // or reallocation.
        nLength = (nOldLength <= nLength) ? nLength : nOldLength;
        // A shared buffer is copied rather than grown, so other holders keep their contents.
        if (*(int*)((nint)data + 12) > 1)
        {
            Module1.Fork(p, nLength);
        }
        else
        {
            int nAllocLength = *(int*)((nint)data + 8);
            if (nAllocLength < nLength)
            {
                // Growth is 1.5x up to 1 GiB of allocated length, then steps of 1 MiB so the size
                // stays within int. Example: alloc 100 needing 120 becomes 150; needing 200, the
                // check below raises it to 200.
                int nNewLength = (nAllocLength > 1073741824) ? nAllocLength + 1048576 : nAllocLength / 2 + nAllocLength;
                if (nNewLength < nLength)
                {
                    nNewLength = nLength;
                }
                Module1.Reallocate(p, nNewLength);
            }
        }
    }

    internal static void ThrowOutOfMemory()
    {
        Module1.AfxThrowProxyOleException(-2147024882);
    }

    internal static void ThrowStringOutOfMemory()
    {
        Module1.AfxThrowProxyOleException(-2147024882);
    }

    internal unsafe static sbyte* GetBuffer(ATL.CSimpleStringA* p, int nLength)
    {
        if (nLength < 0)
        {
            Module1.AfxThrowProxyOleException(-2147024809);
        }
        ATL.CStringData* data = (ATL.CStringData*)(*(nint*)p - 16);
        // Same test as the wide overload: a shared buffer or an allocation that is too small goes
        // through PrepareWrite2.
        if ((1 - *(int*)((nint)data + 12) | *(int*)((nint)data + 8) - nLength) < 0)
        {
            Module1.PrepareWrite2(p, nLength);
        }
        return *(sbyte**)p;
    }

    internal unsafe static void PrepareWrite2(ATL.CSimpleStringA* p, int nLength)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(nint*)p - 16);
        int nOldLength = *(int*)((nint)data + 4);
        nLength = (nOldLength <= nLength) ? nLength : nOldLength;
        if (*(int*)((nint)data + 12) > 1)
        {
            Module1.Fork(p, nLength);
        }
        else
        {
            int nAllocLength = *(int*)((nint)data + 8);
            if (nAllocLength < nLength)
            {
                // Same growth rule as the wide overload.
                int nNewLength = (nAllocLength > 1073741824) ? nAllocLength + 1048576 : nAllocLength / 2 + nAllocLength;
                if (nNewLength < nLength)
                {
                    nNewLength = nLength;
                }
                Module1.Reallocate(p, nNewLength);
            }
        }
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CLongProp* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        // Both fields are zeroed before SetPointer so the pointer starts empty before it takes
        // _Px.
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CFontInfoProp* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.FontInfoPtr* ConstructSharedPtr(std.FontInfoPtr* p, CFontInfo* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CBrushProperties* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CDashStyleProp* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CLineCapProp* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    internal unsafe static std.PropPtr* ConstructSharedPtr(std.PropPtr* p, CColorProp* _Px)
    {
        *(int*)p = 0;
        *(int*)((nint)p + 4) = 0;
        std.AllocTag tag = default(std.AllocTag);
        Module1.SetPointer(p, _Px, tag);
        return p;
    }

    /// <summary>
    /// Returns a 32-byte-aligned block and keeps the raw allocation address in the 4 bytes just
    /// below it, so freeing must read that slot back. The 35 extra bytes cover the worst-case
    /// padding plus that slot. Addresses are held in 32 bits here, matching the 4-byte pointer
    /// offsets used throughout.
    /// </summary>
    internal unsafe static void* AllocateAligned(uint _Bytes)
    {
        uint size = _Bytes + 35U;
        // If adding 35 wraps around, uint.MaxValue is requested so the allocation fails instead of
        // returning a block that is too small.
        size = (size > _Bytes) ? size : uint.MaxValue;
        uint block = (uint)Module1.@new(size);
        if (block != 0U)
        {
            // Rounds block+35 down to a multiple of 32, which always leaves at least 4 bytes below
            // the result for the raw pointer. Example: block 0x1004 gives 0x1027 & ~31 = 0x1020,
            // and the raw pointer is stored at 0x101C.
            void* aligned = (void*)((block + 35U) & 4294967264U);
            *(int*)((nint)aligned - 4) = (int)block;
            return aligned;
        }
        Module1._invalid_parameter_noinfo_noreturn();
        return null;
    }

    /// <summary>
    /// Bit 0 of flags also frees the 112-byte object after its string is released; without it, only
    /// the string is released.
    /// </summary>
    internal unsafe static void* DeleteFontInfo(CFontInfo* p, uint flags)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)((nint)p + 24) - 16));
        if ((flags & 1U) != 0U)
        {
            Module1.delete((void*)p, 112U);
        }
        return (void*)p;
    }

    internal unsafe static void Destroy(std.FontInfoRefCount* p)
    {
        // The owned CFontInfo pointer is at offset 12 of the count block; null means there is
        // nothing to free.
        CFontInfo* pFont = *(CFontInfo**)((nint)p + 12);
        if (pFont != null)
        {
            Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)((nint)pFont + 24) - 16));
            Module1.delete((void*)pFont, 112U);
        }
    }

    internal unsafe static void DeleteThis(std.FontInfoRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.LongPropRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.FontInfoPropRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.BrushPropRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.DashStylePropRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.LineCapPropRefCount* p)
    {
    }

    internal unsafe static void DeleteThis(std.ColorPropRefCount* p)
    {
    }

    internal unsafe static void* GetUntypedDeleter(boost.detail.SpCountedImpl* p)
    {
        return null;
    }

    internal unsafe static void* GetDeleter(boost.detail.SpCountedImpl* p, type_info* ti)
    {
        return null;
    }

    internal unsafe static void* GetLocalDeleter(boost.detail.SpCountedImpl* p, type_info* ti)
    {
        return null;
    }

    /// <summary>
    /// Same checks, order and error codes as memcpy_s.
    /// </summary>
    internal unsafe static int SafeMemoryCopy(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        int result;
        if (_SourceSize == 0U)
        {
            result = 0;
        }
        else if (_Destination == null)
        {
            *Module1._errno() = 22;
            Module1._invalid_parameter_noinfo();
            result = 22;
        }
        else if (_Source == null)
        {
            *Module1._errno() = 22;
            Module1._invalid_parameter_noinfo();
            result = 22;
        }
        else if (_DestinationSize < _SourceSize)
        {
            *Module1._errno() = 34;
            Module1._invalid_parameter_noinfo();
            result = 34;
        }
        else
        {
            Module1.memmove(_Destination, _Source, _SourceSize);
            result = 0;
        }
        return result;
    }

    internal unsafe static void RegisterExitHandler22()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler22));
    }

    internal unsafe static void RegisterExitHandler23()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler23));
    }

    internal unsafe static void RegisterExitHandler24()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler24));
    }

    internal unsafe static void RegisterExitHandler25()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler25));
    }

    internal unsafe static void RegisterExitHandler26()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler26));
    }

    internal unsafe static void RegisterExitHandler27()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler27));
    }

    internal unsafe static void RegisterExitHandler28()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler28));
    }

    internal unsafe static void RegisterExitHandler29()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler29));
    }

    internal unsafe static void RegisterExitHandler30()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler30));
    }

    internal unsafe static void RegisterExitHandler31()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler31));
    }

    internal unsafe static void RegisterExitHandler32()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler32));
    }

    internal unsafe static void RegisterExitHandler33()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler33));
    }

    internal unsafe static void RegisterExitHandler34()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler34));
    }

    internal unsafe static void RegisterExitHandler35()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler35));
    }

    internal unsafe static void RegisterExitHandler36()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler36));
    }

    internal unsafe static void RegisterExitHandler37()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler37));
    }

    internal static void InitPi2()
    {
        Module1._pi2 = Math.Acos(-1.0);
    }

    internal static void InitDoublePi2()
    {
        // Reads _pi2, so InitPi2 must run first.
        Module1._DPi2 = Module1._pi2 * 2.0;
    }

    internal static void InitHalfPi2()
    {
        Module1._hDPi2 = Module1._pi2 * 0.5;
    }

    internal static void InitFloatPi2()
    {
        Module1._fltPi2 = (float)Module1._pi2;
    }

    internal static void InitFloatDoublePi2()
    {
        // Narrowed from _DPi2, so InitDoublePi2 must run first.
        Module1._fltDPi2 = (float)Module1._DPi2;
    }

    internal static void InitFloatHalfPi2()
    {
        Module1._fltHDPi2 = (float)Module1._hDPi2;
    }

    internal unsafe static void RegisterExitHandler38()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler38));
    }

    internal unsafe static void RegisterExitHandler39()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler39));
    }

    internal unsafe static void RegisterExitHandler40()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler40));
    }

    internal unsafe static void RegisterExitHandler41()
    {
        Module1._atexit_m((delegate*<void>)(&ExitHandler41));
    }

    internal unsafe static void WPFTextChanged(CProperties2Tab* pThis, ATL.CStringW* csSelected)
    {
        Module1.ReleaseStringData((ATL.CStringData*)(*(nint*)csSelected - 16));
    }

    internal unsafe static void SetTitle(CProperties2TabGroup* pThis, ATL.CStringW* csTitle)
    {
    }

    internal unsafe static CWnd* GetFrameWnd(CProperties2TabGroup* pThis)
    {
        return null;
    }

    internal unsafe static void AddGroup(CProperties2Tab* pThis, std.TabGroupPtr* pItem)
    {
        // Appends to the vector at offset 20, the one BuildGroupList walks.
        Module1.PushBack((std.TabGroupVector*)((nint)pThis + 20), pItem);
    }

    internal unsafe static void BuildGroupList(CProperties2Tab* pThis, ATL.GroupNameArray* groups)
    {
        // The group vector's begin and end are at offsets 20 and 24, and each entry is 8 bytes. An
        // empty vector adds nothing.
        std.TabGroupPtr* it = *(std.TabGroupPtr**)((nint)pThis + 20);
        std.TabGroupPtr* end = *(std.TabGroupPtr**)((nint)pThis + 24);
        if (it != end)
        {
            do
            {
                Module1.AddToArray(groups, it);
                it = (std.TabGroupPtr*)((nint)it + 8);
            }
            while (it != end);
        }
    }

    internal unsafe static void SetVisible(CProperties2Tab* pThis, [MarshalAs(UnmanagedType.U1)] bool bIsVisible)
    {
        // Tab visibility and enabled state map to the save-tool-settings flags of the tab view
        // model.
        Module1.GetTab((TabHandle*)((nint)pThis + 32)).SetSaveToolSettingsVisible(bIsVisible);
    }

    internal unsafe static void SetEnabled(CProperties2Tab* pThis, [MarshalAs(UnmanagedType.U1)] bool bIsEnabled, PROPERTYID propChanged, [MarshalAs(UnmanagedType.U1)] bool bUpdateView)
    {
        Module1.GetTab((TabHandle*)((nint)pThis + 32)).SetSaveToolSettingsEnabled(bIsEnabled);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsVisible(CProperties2Tab* pThis)
    {
        return Module1.GetTab((TabHandle*)((nint)pThis + 32)).IsSaveToolSettingsVisible();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsEnabled(CProperties2Tab* pThis)
    {
        return Module1.GetTab((TabHandle*)((nint)pThis + 32)).IsSaveToolSettingsEnabled();
    }

    internal unsafe static CWnd* GetParent(CProperties2Tab* pThis)
    {
        // The parent window pointer is at offset 16, written by SetParentWnd.
        return *(CWnd**)((nint)pThis + 16);
    }

    internal unsafe static void SetParentWnd(CProperties2Tab* pThis, CWnd* pView)
    {
        *(CWnd**)((nint)pThis + 16) = pView;
    }

    internal unsafe static void DestroyItemButton(CProperties2ItemButton* pThis)
    {
        // The element handle lies 8 bytes before this pointer.
        Module1.ReleaseElement((ItemButtonHandle*)((nint)pThis - 8));
    }

    internal unsafe static void SetItemCheck(CProperties2ItemButton* pThis, int nCheck)
    {
        ToggleViewModel elm = Module1.GetElement((ItemButtonHandle*)((nint)pThis - 8));
        // Only 1 counts as checked; any other value, such as 2, clears the check.
        bool flag = nCheck == 1;
        elm.IsChecked = flag;
    }

    internal unsafe static int GetItemCheck(CProperties2ItemButton* pThis)
    {
        // Reports only 0 or 1.
        int result;
        if (!Module1.GetElement((ItemButtonHandle*)((nint)pThis - 8)).IsChecked)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    internal unsafe static int Show(CProperties2ItemButton* pThis, int nCmdShow)
    {
        // Only SW_SHOWNORMAL (1) and SW_SHOW (5) make the element visible. Every other command,
        // including other show modes, hides it, and the result is always 1.
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetElement((ItemButtonHandle*)((nint)pThis - 8))).Show(flag);
        return 1;
    }

    internal unsafe static int Show(CProperties2ImgFillScaleFitOption* pThis, int nCmdShow)
    {
        // Same show rule: only 1 or 5 show the scale-fit options.
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        Module1.GetImagePicker((ImagePickerHandle*)((nint)pThis - 8)).ShowScaleFitOptions(flag);
        return 1;
    }

    internal unsafe static void SetImageScale(CProperties2ImgFillScaleFitOption* pThis, [MarshalAs(UnmanagedType.U1)] bool bScaleToFit)
    {
        CProperties2ImgFillScaleFitOption* ptr = (CProperties2ImgFillScaleFitOption*)((nint)pThis + 8);
        Module1.GetImagePicker((ImagePickerHandle*)ptr).ScaleImageToFit = bScaleToFit;
        ImagePickerViewModel imagePicker = Module1.GetImagePicker((ImagePickerHandle*)ptr);
        // KeepImageSize is always set to the opposite of ScaleImageToFit.
        bool flag = !bScaleToFit;
        imagePicker.KeepImageSize = flag;
    }

    internal unsafe static void ResetContent(CProperties2ComboBox* pThis)
    {
        Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4)).ResetContent();
    }

    internal unsafe static int AddString(CProperties2ComboBox* pThis, char* lpszString)
    {
        ComboBoxViewModel comboBox = Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4));
        string text = new string(lpszString);
        comboBox.AddString(text);
        return 0;
    }

    internal unsafe static int GetCurSel(CProperties2ComboBox* pThis)
    {
        // -1 when the combo box handle is missing.
        int result = -1;
        CProperties2ComboBox* ptr = (CProperties2ComboBox*)((nint)pThis + 4);
        bool flag = (object)Module1.GetComboBoxHandle((ComboBoxHandle*)ptr) != null;
        if (flag)
        {
            result = Module1.GetComboBox((ComboBoxHandle*)ptr).GetCurrentSelection();
        }
        return result;
    }

    internal unsafe static int SetCurSel(CProperties2ComboBox* pThis, int nSelect)
    {
        CProperties2ComboBox* ptr = (CProperties2ComboBox*)((nint)pThis + 4);
        bool flag = (object)Module1.GetComboBoxHandle((ComboBoxHandle*)ptr) != null;
        if (flag)
        {
            Module1.GetComboBox((ComboBoxHandle*)ptr).SetCurrentSelection(nSelect);
        }
        // Returns the requested index whether or not a combo box exists.
        return nSelect;
    }

    internal unsafe static int GetCount(CProperties2ComboBox* pThis)
    {
        return Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4)).GetCount();
    }

    internal unsafe static int SelectStringExact(CProperties2ComboBox* pThis, int nStartAfter, char* lpszString)
    {
        ComboBoxViewModel comboBox = Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4));
        string str = new string(lpszString);
        return comboBox.SelectString(str);
    }

    internal unsafe static int FindStringExactCaseInsensitive(CProperties2ComboBox* pThis, int nIndexStart, char* lpszFind)
    {
        ObservableCollection<string> values = Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4)).Values;
        string str = new string(lpszFind);
        int count = values.Count;
        int start = (nIndexStart >= 0 && nIndexStart < count) ? nIndexStart : -1;
        for (int i = 1; i <= count; i++)
        {
            int index = (start + i) % count;
            if (string.Equals(values[index], str, StringComparison.OrdinalIgnoreCase))
            {
                return index;
            }
        }
        return -1;
    }

    internal unsafe static int Show(CProperties2ComboBox* pThis, int nCmdShow)
    {
        // Same show rule: only 1 or 5 show the combo box.
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4))).Show(flag);
        return 1;
    }

    internal unsafe static int EnableWindow(CProperties2ComboBox* pThis, int bEnable)
    {
        CProperties2ComboBox* ptr = (CProperties2ComboBox*)((nint)pThis + 4);
        bool flag = (object)Module1.GetComboBoxHandle((ComboBoxHandle*)ptr) != null;
        if (flag)
        {
            ComboBoxViewModel comboBox = Module1.GetComboBox((ComboBoxHandle*)ptr);
            bool isEnabled = bEnable != 0;
            comboBox.IsEnabled = isEnabled;
        }
        // Returns the requested state, not the previous one.
        return bEnable;
    }

    internal unsafe static void ReplaceItem(CProperties2ComboBox* pThis, char* lpszString)
    {
        ComboBoxViewModel comboBox = Module1.GetComboBox((ComboBoxHandle*)((nint)pThis + 4));
        string text = new string(lpszString);
        comboBox.SetNewItem(text);
    }

    internal unsafe static ulong GetGroupAutoColor(CProperties2TabGroup* pThis)
    {
        return (ulong)(*(long*)((nint)pThis + 8));
    }

    internal unsafe static ulong GetGroupDefaultColor(CProperties2TabGroup* pThis)
    {
        return (ulong)(*(long*)((nint)pThis + 16));
    }

    internal unsafe static void BuildElementList(CProperties2TabGroup* pThis, ATL.ElementNameArray* elements)
    {
        // The element vector's begin and end are at offsets 24 and 28, with 8-byte entries.
        std.ElementPtr* it = *(std.ElementPtr**)((nint)pThis + 24);
        std.ElementPtr* end = *(std.ElementPtr**)((nint)pThis + 28);
        if (it != end)
        {
            do
            {
                Module1.AddToArray(elements, it);
                it = (std.ElementPtr*)((nint)it + 8);
            }
            while (it != end);
        }
    }

    internal unsafe static PROPTABGROUP GetElementGroup(CProperties2TabGroup* pThis)
    {
        return (PROPTABGROUP)(*(int*)((nint)pThis + 4));
    }

    internal unsafe static float GetValue(CProperties2GraphSpinButton* pThis)
    {
        return Module1.GetSlider((SpinSliderHandle*)((nint)pThis + 8)).Number;
    }

    internal unsafe static void SetValue(CProperties2GraphSpinButton* pThis, float fValue)
    {
        Module1.GetSlider((SpinSliderHandle*)((nint)pThis + 8)).Number = fValue;
    }

    internal unsafe static int Show(CProperties2GraphSpinButton* pThis, int nCmdShow)
    {
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetSlider((SpinSliderHandle*)((nint)pThis + 8))).Show(flag);
        return 1;
    }

    internal unsafe static int Show(CProperties2CustomEdit* pThis, int nCmdShow)
    {
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetTextbox((TextEditHandle*)((nint)pThis + 4))).Show(flag);
        return 1;
    }

    internal unsafe static void SetWindowText(CProperties2CustomEdit* pThis, char* lpszString)
    {
        TextEditViewModel textbox = Module1.GetTextbox((TextEditHandle*)((nint)pThis + 4));
        string text = new string(lpszString);
        textbox.Text = text;
    }

    /// <summary>
    /// Offsets here are swapped relative to CProperties2TabGroup: auto color at 16, default at 8.
    /// </summary>
    internal unsafe static ulong GetGroupAutoColor(CProperties2TabGroupElement* pThis)
    {
        return (ulong)(*(long*)((nint)pThis + 16));
    }

    internal unsafe static ulong GetGroupDefaultColor(CProperties2TabGroupElement* pThis)
    {
        return (ulong)(*(long*)((nint)pThis + 8));
    }

    internal unsafe static int Show(CProperties2TabTransparencyDragger* pThis, int nCmdShow)
    {
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetTransparencySlider((TransparencySliderHandle*)((nint)pThis + 4))).Show(flag);
        return 1;
    }

    internal unsafe static int Show(CProperties2TabThicknessSelector* pThis, int nCmdShow)
    {
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetThicknessSelector((ThicknessSelectorHandle*)((nint)pThis + 4))).Show(flag);
        return 1;
    }

    internal unsafe static int Show(CProperties2ParagraphButtons* pThis, int nCmdShow)
    {
        bool flag = nCmdShow == 5 || nCmdShow == 1;
        ((ElementViewModelBase)Module1.GetParagraphControl((ParagraphButtonsHandle*)((nint)pThis + 4))).Show(flag);
        return 1;
    }
}
