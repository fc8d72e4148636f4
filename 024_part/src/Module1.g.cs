using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System.Collections.Generic;

internal unsafe partial class Module1
{
    private const int EINVAL = 22;
    private const int ERANGE = 34;

    internal static unsafe void cnf(std.iy* vector)
    {
        cml(*(int*)vector, *(int*)((byte*)vector + 4), *(int*)((byte*)vector + 8));
    }

    internal static unsafe void cng(std.iz* vector)
    {
        cmk(*(int*)vector, *(int*)((byte*)vector + 4), *(int*)((byte*)vector + 8));
    }

    internal static unsafe void cnh(std.ii* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void cnk(std.iz* vector, std.ii* element)
    {
        std.ii* slot = *(std.ii**)((byte*)vector + 4);
        *(int*)slot = 0;
        *(int*)((byte*)slot + 4) = 0;
        *(int*)slot = *(int*)element;
        *(int*)((byte*)slot + 4) = *(int*)((byte*)element + 4);
        *(int*)element = 0;
        *(int*)((byte*)element + 4) = 0;
        *(int*)((byte*)vector + 4) = *(int*)((byte*)vector + 4) + 8;
    }

    internal static unsafe void cnl(std.iy* vector, std.ia* element)
    {
        std.ia* slot = *(std.ia**)((byte*)vector + 4);
        *(int*)slot = 0;
        *(int*)((byte*)slot + 4) = 0;
        *(int*)slot = *(int*)element;
        *(int*)((byte*)slot + 4) = *(int*)((byte*)element + 4);
        *(int*)element = 0;
        *(int*)((byte*)element + 4) = 0;
        *(int*)((byte*)vector + 4) = *(int*)((byte*)vector + 4) + 8;
    }

    internal static unsafe int cnu(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        if (_SourceSize == 0u)
        {
            return 0;
        }
        if (_Destination == null)
        {
            *_errno() = EINVAL;
            _invalid_parameter_noinfo();
            return EINVAL;
        }
        if (_Source == null)
        {
            *_errno() = EINVAL;
            _invalid_parameter_noinfo();
            return EINVAL;
        }
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = ERANGE;
            _invalid_parameter_noinfo();
            return ERANGE;
        }
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    internal static unsafe void cnv(void* memory)
    {
        delete(memory);
    }

    internal static unsafe void cnw()
    {
        _atexit_m((delegate*<void>)(&cnx));
    }

    internal static unsafe void cny()
    {
        _atexit_m((delegate*<void>)(&cnz));
    }

    internal static unsafe void coa()
    {
        _atexit_m((delegate*<void>)(&cob));
    }

    internal static unsafe void coc()
    {
        _atexit_m((delegate*<void>)(&cod));
    }

    internal static unsafe void coe()
    {
        _atexit_m((delegate*<void>)(&cof));
    }

    internal static unsafe void cog()
    {
        _atexit_m((delegate*<void>)(&coh));
    }

    internal static unsafe void coi()
    {
        _atexit_m((delegate*<void>)(&coj));
    }

    internal static unsafe void cok()
    {
        _atexit_m((delegate*<void>)(&col));
    }

    internal static unsafe void com()
    {
        _atexit_m((delegate*<void>)(&con));
    }

    internal static unsafe void coo()
    {
        _atexit_m((delegate*<void>)(&cop));
    }

    internal static unsafe void coq()
    {
        _atexit_m((delegate*<void>)(&cor));
    }

    internal static unsafe void cos()
    {
        _atexit_m((delegate*<void>)(&cot));
    }

    internal static unsafe void cou()
    {
        _atexit_m((delegate*<void>)(&cov));
    }

    internal static unsafe void cow()
    {
        _atexit_m((delegate*<void>)(&cox));
    }

    internal static unsafe void coy()
    {
        _atexit_m((delegate*<void>)(&coz));
    }

    internal static unsafe void cpa()
    {
        _atexit_m((delegate*<void>)(&cpb));
    }

    internal static void cpc()
    {
        bis = Math.Acos(-1d);
    }

    internal static void cpd()
    {
        biq = bis * 2d;
    }

    internal static void cpe()
    {
        bio = bis * 0.5;
    }

    internal static void cpf()
    {
        bim = (float)bis;
    }

    internal static void cpg()
    {
        bik = (float)biq;
    }

    internal static void cph()
    {
        bii = (float)bio;
    }

    internal static unsafe void cpi()
    {
        _atexit_m((delegate*<void>)(&cpj));
    }

    internal static unsafe void cpk()
    {
        _atexit_m((delegate*<void>)(&cpl));
    }

    internal static unsafe void cpr(IPropertiesTabView* view)
    {
    }

    internal static unsafe void cpt(boost.bz* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsy(controlBlock);
        }
    }

    internal static unsafe void cpu()
    {
        _atexit_m((delegate*<void>)(&cpv));
    }

    internal static unsafe void cpw()
    {
        _atexit_m((delegate*<void>)(&cpx));
    }

    internal static unsafe IPropertiesTabView* CreateProperties2Tab()
    {
        CProperties2TabView* memory = (CProperties2TabView*)@new(552u);
        bool constructed = false;
        CProperties2TabView* view;
        try
        {
            view = memory != null ? cqf(memory) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&cnv), memory);
            }
        }
        return (IPropertiesTabView*)view;
    }

    internal static unsafe AFX_MSGMAP* cqd(CProperties2TabView* view)
    {
        return cqe();
    }

    internal static unsafe void cqh(boost.kg* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsy(controlBlock);
        }
    }

    internal static unsafe void cqm(c.__l2.jb* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ToggleViewModel toggle = cuw(*(int*)((byte*)closure + 4));
        tab.SetGraphShowNumbers(toggle);
    }

    internal static unsafe void cqn(c.__l2.jc* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ToggleViewModel toggle = cuw(*(int*)((byte*)closure + 4));
        tab.SetGraphVerticalLines(toggle);
    }

    internal static unsafe void cqo(c.__l2.jd* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ToggleViewModel toggle = cuw(*(int*)((byte*)closure + 4));
        tab.SetGraphHorizontalLines(toggle);
    }

    internal static unsafe void cqp(c.__l2.je* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ToggleViewModel toggle = cuw(*(int*)((byte*)closure + 4));
        tab.SetGraphShowPointLabels(toggle);
    }

    internal static unsafe void cqq(c.__l2.jf* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ToggleViewModel toggle = cuw(*(int*)((byte*)closure + 4));
        tab.SetSaveToolSettingsButton(toggle);
    }

    internal static unsafe void cqs(c.__l2.jg* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.TextEditViewModel textEdit = GetTextboxHandle(*(TextEditHandle**)((byte*)closure + 4));
        tab.SetGraphTitle(textEdit);
    }

    internal static unsafe void cqt(c.__l2.jh* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.TextEditViewModel textEdit = GetTextboxHandle(*(TextEditHandle**)((byte*)closure + 4));
        tab.SetGraphXLabel(textEdit);
    }

    internal static unsafe void cqu(c.__l2.ji* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.TextEditViewModel textEdit = GetTextboxHandle(*(TextEditHandle**)((byte*)closure + 4));
        tab.SetGraphYLabel(textEdit);
    }

    internal static unsafe void cqw(c.__l2.jj* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphXRangeStart(floatEdit);
    }

    internal static unsafe void cqx(c.__l2.jk* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphXRangeEnd(floatEdit);
    }

    internal static unsafe void cqy(c.__l2.jl* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphXRangeInterval(floatEdit);
    }

    internal static unsafe void cqz(c.__l2.jm* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphYRangeStart(floatEdit);
    }

    internal static unsafe void cra(c.__l2.jn* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphYRangeEnd(floatEdit);
    }

    internal static unsafe void crb(c.__l2.jo* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.FloatEditViewModel floatEdit = GetSliderHandle(*(SpinSliderHandle**)((byte*)closure + 4));
        tab.SetGraphYRangeInterval(floatEdit);
    }

    internal static unsafe void crd(c.__l2.jp* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetObjectAnimationTypeComboBox(comboBox);
    }

    internal static unsafe void cre(c.__l2.jq* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetObjectAnimationDirectionComboBox(comboBox);
    }

    internal static unsafe void crf(c.__l2.jr* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetObjectAnimationSpeedComboBox(comboBox);
    }

    internal static unsafe void crg(c.__l2.js* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetObjectAnimationOccursComboBox(comboBox);
    }

    internal static unsafe void crh(c.__l2.jt* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetObjectAnimationRepeatsComboBox(comboBox);
    }

    internal static unsafe void cri(c.__l2.ju* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetTextStyleLineSpacingCombo(comboBox);
    }

    internal static unsafe void crj(c.__l2.jv* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetFontFaceCombo(comboBox);
    }

    internal static unsafe void crk(c.__l2.jw* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetFontSizeCombo(comboBox);
    }

    internal static unsafe void crl(c.__l2.jx* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetFillEffectsFadeInkComboBox(comboBox);
    }

    internal static unsafe void crn(c.__l2.jy* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.SingleColorViewModel color = GetSingleColor(*(SingleColorHandle**)((byte*)closure + 4));
        tab.SetTextStyleTextColor(color);
    }

    internal static unsafe void cro(c.__l2.jz* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.SingleColorViewModel color = GetSingleColor(*(SingleColorHandle**)((byte*)closure + 4));
        tab.SetLineStyleLineColor(color);
    }

    internal static unsafe void crp(c.__l2.ka* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetLineStyleLineStyleComboBox(comboBox);
    }

    internal static unsafe c.__l2.ka* crq(c.__l2.ka* closure, CProperties2TabView* _This, ComboBoxHandle* comboBox)
    {
        *(CProperties2TabView**)closure = _This;
        *(ComboBoxHandle**)((byte*)closure + 4) = comboBox;
        return closure;
    }

    internal static unsafe void crr(c.__l2.kb* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetLineStyleStartCapComboBox(comboBox);
    }

    internal static unsafe c.__l2.kb* crs(c.__l2.kb* closure, CProperties2TabView* _This, ComboBoxHandle* comboBox)
    {
        *(CProperties2TabView**)closure = _This;
        *(ComboBoxHandle**)((byte*)closure + 4) = comboBox;
        return closure;
    }

    internal static unsafe void crt(c.__l2.kc* closure)
    {
        libProperties2.Properties2Tab tab = GetTab((TabHandle*)((byte*)*(CProperties2TabView**)closure + 504));
        libProperties2.ComboBoxViewModel comboBox = GetComboBoxHandle(*(ComboBoxHandle**)((byte*)closure + 4));
        tab.SetLineStyleEndCapComboBox(comboBox);
    }

    internal static unsafe c.__l2.kc* cru(c.__l2.kc* closure, CProperties2TabView* _This, ComboBoxHandle* comboBox)
    {
        *(CProperties2TabView**)closure = _This;
        *(ComboBoxHandle**)((byte*)closure + 4) = comboBox;
        return closure;
    }

    internal static unsafe c.__l2.kp* crw(c.__l2.kp* closure, CProperties2TabView* _This)
    {
        *(CProperties2TabView**)closure = _This;
        return closure;
    }

    internal static unsafe void crx(std.ki* ptr)
    {
        cvj((std.ll*)ptr);
    }

    internal static unsafe void cry(CProperties2TabView* view, boost.kg* pNotifier)
    {
        boost.kg* notifier = (boost.kg*)((byte*)view + 512);
        cvi(notifier, pNotifier);
        GetNotebookWrapper((NotebookWrapperHandle*)((byte*)view + 508)).SetPropChangeNotifier(*(int*)notifier);
    }

    internal static unsafe int csk(CProperties2TabView* view, char* lpszClassName, char* lpszWindowName, uint dwStyle, tagRECT* rect, CWnd* pParentWnd, uint nID)
    {
        int result = dse((CWnd*)view, lpszClassName, lpszWindowName, dwStyle, rect, pParentWnd, nID, 0);
        NotebookWrapper notebook = GetNotebookWrapperHandle((NotebookWrapperHandle*)((byte*)view + 508));
        IntPtr hwnd = new IntPtr(*(int*)((byte*)view + 32));
        cuu((TabHandle*)((byte*)view + 504), libProperties2.Properties2Tab.Create(hwnd, notebook));
        dsd(*(int*)((byte*)view + 32), 32739);
        return result;
    }

    internal static unsafe void csl(CProperties2TabView* view, [MarshalAs(UnmanagedType.U1)] bool bIsEnabled, PROPERTYID propChanged)
    {
        GetTab((TabHandle*)((byte*)view + 504)).SetSaveToolSettingsEnabled(bIsEnabled);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool csm(CProperties2TabView* view)
    {
        return GetTab((TabHandle*)((byte*)view + 504)).IsSaveToolSettingsEnabled();
    }

    internal static unsafe void csn(CProperties2TabView* view, libProperties2.PROPTABGROUP group)
    {
        TabHandle* tabRoot = (TabHandle*)((byte*)view + 504);
        GetTab(tabRoot).SetGroupButtonVisible(group, true);
        if (GetTab(tabRoot).GetSelectedGroup() == default(libProperties2.PROPTABGROUP))
        {
            GetTab(tabRoot).SetSelectedGroup(group);
        }
    }

    internal static unsafe libProperties2.PROPTABGROUP cso(CProperties2TabView* view)
    {
        return GetTab((TabHandle*)((byte*)view + 504)).GetSelectedGroup();
    }

    internal static unsafe void csp(CProperties2TabView* view, [MarshalAs(UnmanagedType.U1)] bool bHideWindows)
    {
        GetTab((TabHandle*)((byte*)view + 504)).HideAllGroupButtons();
    }

    internal static unsafe void csq(CProperties2TabView* view, libProperties2.PROPTABGROUP group)
    {
        GetTab((TabHandle*)((byte*)view + 504)).SetSelectedGroup(group);
    }

    internal static unsafe void csr(CProperties2TabView* view, uint nType, int cx, int cy)
    {
        GetTab((TabHandle*)((byte*)view + 504)).SetSize(cx, cy);
    }

    internal static unsafe void cst(std.kt* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe IGraphSpinButton* csu(std.ku* ptr)
    {
        return *(IGraphSpinButton**)ptr;
    }

    internal static unsafe ICustomEdit* csv(std.kv* ptr)
    {
        return *(ICustomEdit**)ptr;
    }

    internal static unsafe CProperties2FontStyleButtons* csw(std.kw* ptr)
    {
        return *(CProperties2FontStyleButtons**)ptr;
    }

    internal static unsafe CProperties2ParagraphButtons* csx(std.kx* ptr)
    {
        return *(CProperties2ParagraphButtons**)ptr;
    }

    internal static unsafe IPropCustomCreativePenView* csy(std.ky* ptr)
    {
        return *(IPropCustomCreativePenView**)ptr;
    }

    internal static unsafe CProp2ColorPanel* csz(std.kz* ptr)
    {
        return *(CProp2ColorPanel**)ptr;
    }

    internal static unsafe CProperties2TabThicknessSelector* cta(std.la* ptr)
    {
        return *(CProperties2TabThicknessSelector**)ptr;
    }

    internal static unsafe IPropPatternFillView* ctb(std.lb* ptr)
    {
        return *(IPropPatternFillView**)ptr;
    }

    internal static unsafe IPropTextureFillView* ctc(std.lc* ptr)
    {
        return *(IPropTextureFillView**)ptr;
    }

    internal static unsafe IPropGradientFillView* ctd(std.ld* ptr)
    {
        return *(IPropGradientFillView**)ptr;
    }

    internal static unsafe IComboBox* cte(std.le* ptr)
    {
        return *(IComboBox**)ptr;
    }

    internal static unsafe IPropSolidFillView* ctf(std.lf* ptr)
    {
        return *(IPropSolidFillView**)ptr;
    }

    internal static unsafe IPropTabItemButton* ctg(std.lg* ptr)
    {
        return *(IPropTabItemButton**)ptr;
    }

    internal static unsafe CProperties2TabTransparencyDragger* cth(std.lh* ptr)
    {
        return *(CProperties2TabTransparencyDragger**)ptr;
    }

    internal static unsafe void cti(std.li* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void ctj(std.lj* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe List<int> GetIntList(IntListHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (List<int>)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe List<int> ctl(IntListHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (List<int>)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ReleaseIntList(IntListHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Free();
        *(void**)root = null;
    }

    internal static unsafe void ctn(std.ll* ptr)
    {
        cvj(ptr);
    }

    internal static unsafe void ctq(std.lm* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void cts(std.ln* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void ctt(std.kn* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void ctu(std.lo* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    internal static unsafe void ctv(std.lp* ptr)
    {
        uint controlBlock = *(uint*)((byte*)ptr + 4);
        if (controlBlock != 0u)
        {
            bsn(controlBlock);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.LinePatternPickerViewModel GetLinePatternPicker(LinePatternPickerHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.LinePatternPickerViewModel)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void ReleaseLinePatternPicker(LinePatternPickerHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Free();
        *(void**)root = null;
    }

    internal static unsafe LinePatternPickerHandle* cty(LinePatternPickerHandle* root, LinePatternPickerHandle* other)
    {
        GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(void**)other));
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        *(void**)root = copy.ToPointer();
        return root;
    }

    internal static unsafe LinePatternPickerHandle* cty(LinePatternPickerHandle* root, libProperties2.LinePatternPickerViewModel value)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(value));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.SingleColorViewModel GetSingleColor(SingleColorHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.SingleColorViewModel)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe SingleColorHandle* cua(SingleColorHandle* root, libProperties2.SingleColorViewModel value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Target = value;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void ReleaseSingleColor(SingleColorHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Free();
        *(void**)root = null;
    }

    internal static unsafe SingleColorHandle* cuc(SingleColorHandle* root, SingleColorHandle* other)
    {
        GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(void**)other));
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        *(void**)root = copy.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe SingleColorHandle* cuc(SingleColorHandle* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.BackgroundPatternSelectorViewModel GetBackgroundPatternSelector(BackgroundPatternSelectorHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.BackgroundPatternSelectorViewModel)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void ReleaseBackgroundPatternSelector(BackgroundPatternSelectorHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Free();
        *(void**)root = null;
    }

    internal static unsafe BackgroundPatternSelectorHandle* cuf(BackgroundPatternSelectorHandle* root, BackgroundPatternSelectorHandle* other)
    {
        GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(void**)other));
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        *(void**)root = copy.ToPointer();
        return root;
    }

    internal static unsafe BackgroundPatternSelectorHandle* cuf(BackgroundPatternSelectorHandle* root, libProperties2.BackgroundPatternSelectorViewModel value)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(value));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.GradientFillViewModel GetGradientFill(GradientFillHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.GradientFillViewModel)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void ReleaseGradientFill(GradientFillHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Free();
        *(void**)root = null;
    }

    internal static unsafe GradientFillHandle* cui(GradientFillHandle* root, GradientFillHandle* other)
    {
        GCHandle source = GCHandle.FromIntPtr(new IntPtr(*(void**)other));
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(source.Target));
        *(void**)root = copy.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.FontStyleButtonsViewModel cuj(FontStyleButtonsHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.FontStyleButtonsViewModel)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.ParagraphButtonsViewModel cuk(ParagraphButtonsHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.ParagraphButtonsViewModel)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.ThicknessSelectorViewModel cul(ThicknessSelectorHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.ThicknessSelectorViewModel)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.TransparencyDraggerViewModel cum(TransparencySliderHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.TransparencyDraggerViewModel)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe NotebookWrapper GetNotebookWrapperHandle(NotebookWrapperHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (NotebookWrapper)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe NotebookWrapperHandle* cuo(NotebookWrapperHandle* root, NotebookWrapper value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Target = value;
        return root;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe NotebookWrapperHandle* cjn(NotebookWrapperHandle* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.TextEditViewModel GetTextboxHandle(TextEditHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.TextEditViewModel)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe TextEditHandle* cuq(TextEditHandle* root, libProperties2.TextEditViewModel value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Target = value;
        return root;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe TextEditHandle* cjq(TextEditHandle* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe libProperties2.FloatEditViewModel GetSliderHandle(SpinSliderHandle* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        return (libProperties2.FloatEditViewModel)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe SpinSliderHandle* cus(SpinSliderHandle* root, libProperties2.FloatEditViewModel value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Target = value;
        return root;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe SpinSliderHandle* cjt(SpinSliderHandle* root)
    {
        IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(void**)root = handle.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ComboBoxHandle* cut(ComboBoxHandle* root, libProperties2.ComboBoxViewModel value)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(void**)root));
        handle.Target = value;
        return root;
    }
}
