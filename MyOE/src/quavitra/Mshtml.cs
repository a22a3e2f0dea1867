/*
 * Declares the COM interop types through which the editor reaches MSHTML's editing services and
 * the OLE drop target: the designer's event hooks, caret and display pointers, markup pointers and
 * services, and the enums and event DISPIDs their calls take. Markup pointers placed relative to
 * elements can be turned into display pointers, and the caret moves to a display pointer. The
 * IUnknown interfaces are called by slot, the dispatch ones by DISPID.
 */
using System;
using System.Runtime.InteropServices;

namespace quavitra
{
    // The MSHTML and OLE interfaces the editor's designer and drop target use, with only the members
    // they call. They are reached only inside IE; the dispatch interfaces bind by DISPID.

    [StructLayout(LayoutKind.Sequential)]
    public struct win32POINT
    {
        /// <summary>
        /// Laid out in sequence as two 32-bit ints, matching the POINTL that the drop target
        /// methods take by value; x and y are screen coordinates.
        /// </summary>
        public int x;
        public int y;
    }

    /// <summary>
    /// For these IUnknown interfaces the runtime calls each method by its position in the
    /// declaration, so reordering or inserting a member changes which native method a call reaches.
    /// </summary>
    [ComImport, Guid("00000122-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleDropTarget
    {
        /// <summary>
        /// PreserveSig hands the HRESULT back as an int instead of throwing; pdwEffect comes in as
        /// the effects the source allows and goes back as the one chosen.
        /// </summary>
        [PreserveSig] int OleDragEnter(IntPtr pDataObj, int grfKeyState, win32POINT pt, ref int pdwEffect);
        [PreserveSig] int OleDragOver(int grfKeyState, win32POINT pt, ref int pdwEffect);
        [PreserveSig] int OleDragLeave();
        [PreserveSig] int OleDrop(IntPtr pDataObj, int grfKeyState, win32POINT pt, ref int pdwEffect);
    }

    [ComImport, Guid("3050f662-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLEditDesigner
    {
        /// <summary>
        /// A return of S_FALSE lets MSHTML go on with its own handling of the event, while S_OK
        /// marks it handled.
        /// </summary>
        [PreserveSig] int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
        [PreserveSig] int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj);
        [PreserveSig] int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj);
        [PreserveSig] int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj);
    }

    [ComImport, Guid("3050f32d-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLEventObj
    {
        [DispId(1011)] int keyCode { get; }
    }

    [ComImport, Guid("3050f1ff-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        [DispId(-2147417108)] string tagName { get; }
        [DispId(-2147418104)] IHTMLElement parentElement { get; }
    }

    /// <summary>
    /// Declared with no members, so it can only be held or cast to, not called.
    /// </summary>
    [ComImport, Guid("332c4425-26cb-11d0-b483-00c04fd90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
    }

    [ComImport, Guid("3050f69d-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDisplayServices
    {
        /// <summary>
        /// Without PreserveSig a failing HRESULT from these calls is thrown as an exception, and
        /// the out parameter carries the result.
        /// </summary>
        void CreateDisplayPointer(out IDisplayPointer ppDispPointer);
        void GetCaret(out IHTMLCaret ppCaret);
    }

    [ComImport, Guid("3050f604-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLCaret
    {
        /// <summary>
        /// fScrollIntoView is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        void MoveCaretToPointer(IDisplayPointer pDispPointer, [MarshalAs(UnmanagedType.Bool)] bool fScrollIntoView, CARET_DIRECTION eDir);
        void MoveMarkupPointerToCaret(IMarkupPointer pIMarkupPointer);
        void MoveDisplayPointerToCaret(IDisplayPointer pDispPointer);
    }

    [ComImport, Guid("3050f682-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMarkupServices2
    {
        void CreateMarkupPointer(out IMarkupPointer ppPointer);
        /// <summary>
        /// pchAttributes goes across as a null-terminated UTF-16 string.
        /// </summary>
        void CreateElement(ELEMENT_TAG_ID tagID, [MarshalAs(UnmanagedType.LPWStr)] string pchAttributes, out IHTMLElement ppElement);
        void InsertElement(IHTMLElement pElementInsert, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish);
        void Move(IMarkupPointer pPointerSourceStart, IMarkupPointer pPointerSourceFinish, IMarkupPointer pPointerTarget);
    }

    [ComImport, Guid("3050f49f-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMarkupPointer
    {
        /// <summary>
        /// Gravity decides on which side of inserted content a pointer ends up when the insertion
        /// happens exactly at its position.
        /// </summary>
        void SetGravity(_POINTER_GRAVITY Gravity);
        void MoveAdjacentToElement(IHTMLElement pElement, _ELEMENT_ADJACENCY eAdj);
        void CurrentScope(out IHTMLElement ppElemCurrent);
    }

    [ComImport, Guid("3050f69e-98b5-11cf-bb82-00aa00bdce0b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDisplayPointer
    {
        void MoveToMarkupPointer(IMarkupPointer pMarkupPointer, IDisplayPointer pDispLineContext);
    }

    public enum _ELEMENT_ADJACENCY
    {
        /// <summary>
        /// BeforeBegin and AfterEnd lie outside the element, while AfterBegin and BeforeEnd lie
        /// inside it, next to its start and end tags.
        /// </summary>
        ELEM_ADJ_BeforeBegin = 0,
        ELEM_ADJ_AfterBegin = 1,
        ELEM_ADJ_BeforeEnd = 2,
        ELEM_ADJ_AfterEnd = 3
    }

    public enum _POINTER_GRAVITY
    {
        POINTER_GRAVITY_Left = 0,
        POINTER_GRAVITY_Right = 1
    }

    public enum ELEMENT_TAG_ID
    {
        TAGID_P = 73
    }

    /// <summary>Event DISPIDs as constants, so a switch on the int DISPID can use them.</summary>
    public struct DISPID_EVENT
    {
        public const int DISPID_IHTMLELEMENTEVENTS_ONKEYDOWN = -602;
        public const int DISPID_IHTMLELEMENTEVENTS_ONKEYPRESS = -603;
    }
}
