using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
/// <summary>
/// Alignments other than LEFT, CENTER and RIGHT leave the buttons as they are. The view model
/// handle is read from 4 bytes into p.
/// </summary>
internal static unsafe void cit(CProperties2ParagraphButtons* p, CFontInfo.TEXT_ALIGNMENT alignment, [MarshalAs(UnmanagedType.U1)] bool isOn)
{
  switch (alignment)
  {
    case CFontInfo.TEXT_ALIGNMENT.LEFT:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.LEFT_RADIO, isOn);
      break;
    }
    case CFontInfo.TEXT_ALIGNMENT.CENTER:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.CENTER_RADIO, isOn);
      break;
    }
    case CFontInfo.TEXT_ALIGNMENT.RIGHT:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.RIGHT_RADIO, isOn);
      break;
    }
  }
}

/// <summary>
/// Clears all three alignment radios, leaving none selected.
/// </summary>
internal static unsafe void ciu(CProperties2ParagraphButtons* p)
{
  CProperties2ParagraphButtons* buttons = (CProperties2ParagraphButtons*) ((nint) p + 4);
  GetParagraphControl((ParagraphButtonsHandle *) buttons).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.LEFT_RADIO, false);
  GetParagraphControl((ParagraphButtonsHandle *) buttons).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.RIGHT_RADIO, false);
  GetParagraphControl((ParagraphButtonsHandle *) buttons).SetAlignment(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.CENTER_RADIO, false);
}

/// <summary>
/// None clears all three bullet buttons and ignores isOn. Any unlisted type changes nothing.
/// </summary>
internal static unsafe void civ(CProperties2ParagraphButtons* p, CFontInfo.BULLET_TYPE bulletType, [MarshalAs(UnmanagedType.U1)] bool isOn)
{
  switch (bulletType)
  {
    case CFontInfo.BULLET_TYPE.None:
    {
      CProperties2ParagraphButtons* buttons = (CProperties2ParagraphButtons*) ((nint) p + 4);
      GetParagraphControl((ParagraphButtonsHandle *) buttons).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet1, false);
      GetParagraphControl((ParagraphButtonsHandle *) buttons).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet2, false);
      GetParagraphControl((ParagraphButtonsHandle *) buttons).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet3, false);
      break;
    }
    case CFontInfo.BULLET_TYPE.Round:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet1, isOn);
      break;
    }
    case CFontInfo.BULLET_TYPE.Square:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet2, isOn);
      break;
    }
    case CFontInfo.BULLET_TYPE.Triangle:
    {
      GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).SetBulletText(libProperties2.ParagraphButtonsViewModel.BUTTON_ID.Bullet3, isOn);
      break;
    }
  }
}

/// <summary>
/// Codes 5, 6 and 7 map to Round, Square and Triangle, and any other code reads as None.
/// </summary>
internal static unsafe CFontInfo.BULLET_TYPE ciw(CProperties2ParagraphButtons* p)
{
  CFontInfo.BULLET_TYPE result;
  switch (GetParagraphControl((ParagraphButtonsHandle *) ((nint) p + 4)).GetBulletType())
  {
    case 5:
    {
      result = CFontInfo.BULLET_TYPE.Round;
      break;
    }
    case 6:
    {
      result = CFontInfo.BULLET_TYPE.Square;
      break;
    }
    case 7:
    {
      result = CFontInfo.BULLET_TYPE.Triangle;
      break;
    }
    default:
    {
      result = CFontInfo.BULLET_TYPE.None;
      break;
    }
  }
  return result;
}

/// <summary>
/// Only 1 and 5 show the buttons, and every other value, 0 included, hides them. The view model
/// handle is read from 4 bytes into p, and the method always returns 1.
/// </summary>
internal static unsafe int cja(CProperties2FontStyleButtons* p, int nCmdShow)
{
  bool value = default(bool);
  switch (nCmdShow)
  {
    case 1:
    case 5:
    {
      value = true;
      break;
    }
  }
  ((libProperties2.ElementViewModelBase)GetFontStyleButtons((FontStyleButtonsHandle *) ((nint) p + 4))).Show(value);
  return 1;
}

/// <summary>
/// The slot holds a GCHandle stored as a 32-bit int. A zero slot throws, and a target of another
/// type throws on the cast.
/// </summary>
[SecuritySafeCritical]
internal static unsafe libProperties2.FontStyleButtonsViewModel GetFontStyleButtons(FontStyleButtonsHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.FontStyleButtonsViewModel)gCHandle.Target;
}

/// <summary>
/// Each free helper zeroes the slot after Free, so a later get or free on it throws on the zero
/// handle instead of using a released one.
/// </summary>
[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseFontStyleButtons(FontStyleButtonsHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.ParagraphButtonsViewModel GetParagraphControl(ParagraphButtonsHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ParagraphButtonsViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseParagraphControl(ParagraphButtonsHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.ThicknessSelectorViewModel GetThicknessSelector(ThicknessSelectorHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ThicknessSelectorViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseThicknessSelector(ThicknessSelectorHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

/// <summary>
/// This allocates a second handle to the same target, so p and t each own a handle and each must be
/// freed once. Any handle already in p is overwritten without being freed.
/// </summary>
internal static unsafe ThicknessSelectorHandle* cjh(ThicknessSelectorHandle* p, ThicknessSelectorHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.TransparencyDraggerViewModel GetTransparencySlider(TransparencySliderHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.TransparencyDraggerViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseTransparencySlider(TransparencySliderHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe TransparencySliderHandle* cjk(TransparencySliderHandle* p, TransparencySliderHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe NotebookWrapper GetNotebookWrapper(NotebookWrapperHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (NotebookWrapper)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseNotebookWrapper(NotebookWrapperHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe NotebookWrapperHandle* cjn(NotebookWrapperHandle* p, NotebookWrapperHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.TextEditViewModel GetTextbox(TextEditHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.TextEditViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseTextbox(TextEditHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe TextEditHandle* cjq(TextEditHandle* p, TextEditHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.FloatEditViewModel GetSlider(SpinSliderHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.FloatEditViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseSlider(SpinSliderHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe SpinSliderHandle* cjt(SpinSliderHandle* p, SpinSliderHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

/// <summary>
/// When last (offset 4) has reached end of storage (offset 8) there is no spare slot, so cmh gets
/// the current last. Otherwise cjv is called.
/// </summary>
internal static unsafe std.ii* cju(std.ih* vector, std.ii* _0_7)
{
    uint num = (uint) *(int *) ((nint) vector + 4);
    bool hasRoom;
    if (*(int *) ((nint) vector + 8) == (int) num)
        hasRoom = false;
    else
        hasRoom = true;
    return hasRoom ? cjv(vector, _0_7) : cmh(vector, (int) num, _0_7);
}

internal static unsafe void cjw(std.ih* vector) => ckx(vector);

[SecuritySafeCritical]
internal static unsafe libProperties2.ComboBoxViewModel GetComboBox(ComboBoxHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ComboBoxViewModel)gCHandle.Target;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.ComboBoxViewModel GetComboBoxHandle(ComboBoxHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ComboBoxViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseComboBox(ComboBoxHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe ComboBoxHandle* ckb(ComboBoxHandle* p, ComboBoxHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

/// <summary>
/// This is the same room check as cju, for the other element type.
/// </summary>
internal static unsafe std.ia* ckd(std.ib* vector, std.ia* _0_7)
{
    uint num = (uint) *(int *) ((nint) vector + 4);
    bool hasRoom;
    if (*(int *) ((nint) vector + 8) == (int) num)
        hasRoom = false;
    else
        hasRoom = true;
    return hasRoom ? cke(vector, _0_7) : cmi(vector, (int) num, _0_7);
}

internal static unsafe void ckf(std.ib* vector) => ckz(vector);

[SecuritySafeCritical]
internal static unsafe libProperties2.Properties2Tab GetTab(TabHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.Properties2Tab)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseTab(TabHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

/// <summary>
/// A handle to null keeps the slot nonzero, so getters return null instead of throwing until a view
/// model is stored.
/// </summary>
[DebuggerStepThrough]
[SecuritySafeCritical]
internal static unsafe TabHandle* ckj(TabHandle* p)
{
    IntPtr value = (IntPtr) GCHandle.Alloc((object) null);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.ImagePickerViewModel GetImagePicker(ImagePickerHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ImagePickerViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseImagePicker(ImagePickerHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

/// <summary>
/// The slot takes a fresh handle to t, which must be released with ReleaseImagePicker.
/// </summary>
internal static unsafe ImagePickerHandle* ckm(ImagePickerHandle* p, libProperties2.ImagePickerViewModel t)
{
    IntPtr value = (IntPtr) GCHandle.Alloc((object) t);
    *(int *)p = (int) value.ToPointer();
    return p;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.ToggleViewModel GetElement(ItemButtonHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.ToggleViewModel)gCHandle.Target;
}

[DebuggerStepThrough]
[SecurityCritical]
internal static unsafe void ReleaseElement(ItemButtonHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    gCHandle.Free();
    *(int *)p = 0;
}

internal static unsafe ItemButtonHandle* ckp(ItemButtonHandle* p, ItemButtonHandle* t)
{
    IntPtr ptr = new IntPtr(*(int *)t);
    global::System.IntPtr value;
    GCHandle gCHandle = (GCHandle) ptr;
    value = (IntPtr) GCHandle.Alloc(gCHandle.Target);
    *(int *)p = (int) value.ToPointer();
    return p;
}

/// <summary>
/// The word at offset 4 is passed to bsn only when it is nonzero.
/// </summary>
internal static unsafe void ckq(std.ia* ptr)
{
    uint num = (uint) *(int *) ((nint) ptr + 4);
    if (num == 0U)
        return;
    bsn(num);
}

internal static unsafe void ckw(std.db* _0)
{
}

/// <summary>
/// All three words (first, last, end of storage) are cleared first, so the vector is empty when
/// zero is requested and when clh is reached.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool cky(std.ih* p, uint _Newcapacity)
{
    *(int *)p = 0;
    *(int *) ((nint) p + 4) = 0;
    *(int *) ((nint) p + 8) = 0;
    if (_Newcapacity == 0U)
        return false;
    // 536870911 is the most 8-byte elements whose byte size still fits in 32 bits.
    if (_Newcapacity > 536870911U)
        clh();
    // The end of storage becomes buffer + capacity × 8, so 3 elements give buffer + 24. First and
    // last both equal buffer, so the vector starts empty.
    std.ii* buffer = clj((std.iv*) p, _Newcapacity);
    *(int *)p = (int) buffer;
    *(int *) ((nint) p + 4) = (int) buffer;
    *(int *) ((nint) p + 8) = (int) ((int) _Newcapacity * 8 + (nint) buffer);
    return true;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool cla(std.ib* p, uint _Newcapacity)
{
    *(int *)p = 0;
    *(int *) ((nint) p + 4) = 0;
    *(int *) ((nint) p + 8) = 0;
    if (_Newcapacity == 0U)
        return false;
    if (_Newcapacity > 536870911U)
        cll();
    std.ia* buffer = cln((std.iw*) p, _Newcapacity);
    *(int *)p = (int) buffer;
    *(int *) ((nint) p + 4) = (int) buffer;
    *(int *) ((nint) p + 8) = (int) ((int) _Newcapacity * 8 + (nint) buffer);
    return true;
}

[SecuritySafeCritical]
internal static unsafe libProperties2.Properties2Tab clb(TabHandle* p)
{
    IntPtr value = new IntPtr(*(int *)p);
    GCHandle gCHandle = (GCHandle) value;
    return (libProperties2.Properties2Tab)gCHandle.Target;
}

internal static unsafe void clc(std.dd._Bxty * _0)
{
}

internal static unsafe void cli(std.ih* p, std.ii* _First, std.ii* _Last) => cmk(_First, _Last, (std.iv*) p);

internal static unsafe std.ii* clj(std.iv* _0, uint _Count)
{
    // Each element is 8 bytes. Past 536870911 elements the shift wraps (536870912 << 3 is 0), so
    // the size is pinned to uint.MaxValue to make the request fail instead of returning a tiny
    // buffer.
    uint num = _Count << 3;
    if (536870911U < _Count)
        num = uint.MaxValue;
    void* ptr;
    // Requests of 4096 bytes or more go to cas and smaller ones to @new. A zero count yields null.
    if (num >= 4096U)
        ptr = cas(num);
    else if (num != 0U)
        ptr = @new(num);
    else
        ptr = null;
    return (std.ii*) ptr;
}

internal static unsafe void clm(std.ib* p, std.ia* _First, std.ia* _Last) => cml(_First, _Last, (std.iw*) p);

internal static unsafe std.ia* cln(std.iw* _0, uint _Count)
{
    uint bytes = _Count << 3;
    if (536870911U < _Count)
        bytes = uint.MaxValue;
    void* ptr;
    if (bytes >= 4096U)
        ptr = cas(bytes);
    else if (bytes != 0U)
        ptr = @new(bytes);
    else
        ptr = null;
    return (std.ia*) ptr;
}

/// <summary>
/// This is the largest char count this allocator type reports.
/// </summary>
internal static unsafe uint clp(std.cv* _0) => 2147483646U;

internal static unsafe char* clq(std.dg* _0, uint _Count)
{
    // Each char takes two bytes, and 2147483648 << 1 wraps to 0, so the size is clamped to
    // uint.MaxValue.
    uint bytes = _Count << 1;
    if (2147483647U < _Count)
        bytes = uint.MaxValue;
    void* ptr;
    if (bytes >= 4096U)
        ptr = cas(bytes);
    else if (bytes != 0U)
        ptr = @new(bytes);
    else
        ptr = null;
    return (char*) ptr;
}

/// <summary>
/// Both words are zeroed before cmv, so the holder starts empty whatever the memory held.
/// </summary>
internal static unsafe std.ia* clz(std.ia* _this, CProperties2TabGroup* _Px)
{
    *(int *)_this = 0;
    *(int *) ((nint) _this + 4) = 0;
    std.at deleter = default(std.at);
    cmv(_this, _Px, deleter);
    return _this;
}

/// <summary>
/// Releases each 8-byte element in [_First, _Last) by passing its second word to bsn when that word
/// is nonzero. The distance must be a multiple of 8, or the loop never meets _Last.
/// </summary>
internal static unsafe void cmk(
    std.ii* _First,
    std.ii* _Last,
    std.iv* _Al)
{
    // Without this check, the do-while would touch one element of an empty range.
    if ((nint) _First == (nint) _Last)
        return;
    std.ii* element = (std.ii*) ((nint) _First + 4);
    do
    {
        uint num = (uint) *(int*) element;
        if (num != 0U)
            bsn(num);
        element = (std.ii*) ((nint) element + 8);
    }
    while ((nint) element - 4 != (nint) _Last);
}

internal static unsafe void cml(
    std.ia* _First,
    std.ia* _Last,
    std.iw* _Al)
{
    if ((nint) _First == (nint) _Last)
        return;
    std.ia* element = (std.ia*) ((nint) _First + 4);
    do
    {
        uint num = (uint) *(int*) element;
        if (num != 0U)
            bsn(num);
        element = (std.ia*) ((nint) element + 8);
    }
    while ((nint) element - 4 != (nint) _Last);
}

/// <summary>
/// The current capacity is (end of storage − first) / 8, and the proposal is capacity × 1.5 but
/// never less than _Newsize. For example, capacity 10 gives 15, and a request for 20 gives 20.
/// </summary>
internal static unsafe uint cmn(std.ih* p, uint _Newsize)
{
    uint num1 = (uint) (*(int*) ((nint) p + 8) - *(int*) p >> 3);
    uint num2 = num1 >> 1;
    // If adding half would pass 536870911 elements, the method returns exactly _Newsize instead of
    // overflowing.
    if (num1 > 536870911U - num2)
        return _Newsize;
    return num2 + num1 >= _Newsize ? num2 + num1 : _Newsize;
}

internal static unsafe uint cmp(std.ib* p, uint _Newsize)
{
    uint num1 = (uint) (*(int*) ((nint) p + 8) - *(int*) p >> 3);
    uint num2 = num1 >> 1;
    if (num1 > 536870911U - num2)
        return _Newsize;
    return num2 + num1 >= _Newsize ? num2 + num1 : _Newsize;
}

/// <summary>
/// Grows only when nNewSize exceeds the capacity at offset 8. The element count at offset 4 is
/// never changed here, and a size at or below capacity returns true with nothing touched.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool cmt(ATL.ij* p, uint nNewSize)
{
    uint num1 = (uint) *(int *) ((nint) p + 8);
    if (nNewSize > num1)
    {
        if (*(int *) p == 0)
        {
            uint newCapacity;
            uint growBy = (uint) *(int *) ((nint) p + 12);
            if (growBy <= nNewSize)
                newCapacity = nNewSize;
            else
                newCapacity = growBy;
            // calloc zeroes the new slots. The pointer is stored before the null check, so a
            // failed allocation leaves a null buffer with the old capacity.
            void* ptr = calloc(newCapacity, 8U);
            *(int *) p = (int) ptr;
            if (ptr == null)
                return false;
            *(int *) ((nint) p + 8) = (int) newCapacity;
        }
        else
        {
            uint num2 = (uint) *(int *) ((nint) p + 12);
            // With no grow step at offset 12, the array grows by the larger of half its capacity
            // and the shortfall. For example, capacity 8 and nNewSize 10 give max(4, 2) = 4, so 12
            // slots.
            if (num2 == 0U)
            {
                uint num3 = num1 >> 1;
                uint num4 = nNewSize - num1;
                num2 = num4 <= num3 ? num3 : num4;
            }
            uint num5 = num2 + num1;
            uint newCapacity = nNewSize >= num5 ? nNewSize : num5;
            std.ii* buffer = (std.ii*) calloc(newCapacity, 8U);
            if (buffer == null)
                return false;
            // Only the used elements (count × 8 bytes) are copied, and the rest of the new buffer
            // stays zeroed from calloc.
            uint copySize = (uint) (*(int *) ((nint) p + 4) * 8);
            switch (cck((void*) buffer, copySize, (void*) *(int *) p, copySize))
            {
                case 0:
                case 80:
                    break;
                case 12:
                    AfxThrowMemoryException();
                    AfxThrowInvalidArgException();
                    break;
                case 22:
                case 34:
                    AfxThrowInvalidArgException();
                    break;
                default:
                    AfxThrowInvalidArgException();
                    return true;
            }
            // The old buffer is released only after the copy has gone through, so an allocation
            // failure above leaves the array as it was.
            free((void*) *(int *) p);
            *(int *) p = (int) buffer;
            *(int *) ((nint) p + 8) = (int) newCapacity;
        }
    }
    return true;
}

/// <summary>
/// Same growth rules as cmt, for the other 8-byte element type.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool cmu(ATL.ic* p, uint nNewSize)
{
    uint num1 = (uint) *(int *) ((nint) p + 8);
    if (nNewSize > num1)
    {
        if (*(int *) p == 0)
        {
            uint newCapacity;
            uint growBy = (uint) *(int *) ((nint) p + 12);
            if (growBy <= nNewSize)
                newCapacity = nNewSize;
            else
                newCapacity = growBy;
            void* ptr = calloc(newCapacity, 8U);
            *(int *) p = (int) ptr;
            if (ptr == null)
                return false;
            *(int *) ((nint) p + 8) = (int) newCapacity;
        }
        else
        {
            uint num2 = (uint) *(int *) ((nint) p + 12);
            if (num2 == 0U)
            {
                uint num3 = num1 >> 1;
                uint num4 = nNewSize - num1;
                num2 = num4 <= num3 ? num3 : num4;
            }
            uint num5 = num2 + num1;
            uint newCapacity = nNewSize >= num5 ? nNewSize : num5;
            std.ia* buffer = (std.ia*) calloc(newCapacity, 8U);
            if (buffer == null)
                return false;
            uint copySize = (uint) (*(int *) ((nint) p + 4) * 8);
            switch (cck((void*) buffer, copySize, (void*) *(int *) p, copySize))
            {
                case 0:
                case 80:
                    break;
                case 12:
                    AfxThrowMemoryException();
                    AfxThrowInvalidArgException();
                    break;
                case 22:
                case 34:
                    AfxThrowInvalidArgException();
                    break;
                default:
                    AfxThrowInvalidArgException();
                    return true;
            }
            free((void*) *(int *) p);
            *(int *) p = (int) buffer;
            *(int *) ((nint) p + 8) = (int) newCapacity;
        }
    }
    return true;
}

internal static unsafe void cne(std.ix* _0)
{
}
}
