// Stands in for IE's mshtml interop assembly (Microsoft.mshtml): the interfaces the browser overlay
// (028) calls, under their real interface IDs, since it asks IE for them by IID. They are
// dispatch interfaces, so the members declared here are reached by name through IDispatch and
// need not list every member in order. The event sink's members carry IE's event DISPIDs, as IE
// calls the sink by those numbers.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
    }

    [ComImport, Guid("3050F434-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement2
    {
        int scrollHeight { get; }
        int scrollWidth { get; }
        int scrollTop { get; }
        int scrollLeft { get; }
    }

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
    }

    [ComImport, Guid("3050F485-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
    }

    [ComImport, Guid("FECEAAA5-8405-11CF-8BA1-00AA00476DA6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOmNavigator
    {
        string appVersion { get; }
    }

    [ComImport, Guid("332C4427-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLWindow2
    {
        IOmNavigator clientInformation { get; }
    }

    [ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLEventObj
    {
    }

    /// <summary>The window's event interface; IE calls a sink's members by these DISPIDs.</summary>
    [ComImport, Guid("3050F625-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLWindowEvents2
    {
        [DispId(1003)] void onload(IHTMLEventObj pEvtObj);
        [DispId(1008)] void onunload(IHTMLEventObj pEvtObj);
        [DispId(-2147418102)] bool onhelp(IHTMLEventObj pEvtObj);
        [DispId(-2147418111)] void onfocus(IHTMLEventObj pEvtObj);
        [DispId(-2147418112)] void onblur(IHTMLEventObj pEvtObj);
        [DispId(1002)] void onerror(string description, string url, int line);
        [DispId(1016)] void onresize(IHTMLEventObj pEvtObj);
        [DispId(1014)] void onscroll(IHTMLEventObj pEvtObj);
        [DispId(1017)] void onbeforeunload(IHTMLEventObj pEvtObj);
        [DispId(1024)] void onbeforeprint(IHTMLEventObj pEvtObj);
        [DispId(1025)] void onafterprint(IHTMLEventObj pEvtObj);
    }
}
