/*
 * Connects OLE drag-and-drop callbacks to the HtmlEditor, which decides what a drag may do and
 * handles the drop. OleDragEnter wraps the incoming COM data object and holds an extra IDataObject
 * reference in dataObjectPtr. OleDragOver reuses that cached wrapper to ask the editor for the
 * effect to report. OleDrop or OleDragLeave then releases the reference and clears both fields, so
 * the next drag starts with no state.
 */
#region using
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
#endregion
namespace quavitra
{
    public class DropTarget : IOleDropTarget
    {
        const int DROPEFFECT_NONE = 0;
        const int DROPEFFECT_COPY = 1;
        const string guidForIDataObject = "0000010E-0000-0000-C000-000000000046";

        DataObject dataObject = null;
        IntPtr dataObjectPtr;
        HtmlEditor htmlEditor = null;

        public DropTarget(HtmlEditor htmlEditor, IOleDropTarget originalDropTarget)
        {
            this.htmlEditor = htmlEditor;
        }

        public int OleDragEnter(IntPtr pDataObj, int grfKeyState, win32POINT pt, ref int pdwEffect)
        {
            // The wrapper is built once per drag so that every OleDragOver call hands the same
            // DataObject to DropAllowed.
            dataObject = new DataObject(Marshal.GetObjectForIUnknown(pDataObj));

            IntPtr ptrUnk = Marshal.GetIUnknownForObject(dataObject);
            Guid g = new Guid(guidForIDataObject);
            // This adds a COM reference to the IDataObject interface, which OleDrop or OleDragLeave
            // releases.
            Marshal.QueryInterface(ptrUnk, ref g, out dataObjectPtr);
            Marshal.Release(ptrUnk);

            // Entering reports no effect; the effect the user sees comes from the following
            // OleDragOver calls.
            pdwEffect = DROPEFFECT_NONE;
            return 0;
        }

        public int OleDragOver(int grfKeyState, win32POINT pt, ref int pdwEffect)
        {

            DragDropEffects effect = htmlEditor.DropAllowed(dataObject, new Point(pt.x, pt.y), grfKeyState);
            // The DragDropEffects value is passed through unchanged, because its None, Copy, Move,
            // Link and Scroll bits match the OLE drop effect values.
            pdwEffect = (int)effect;

            return 0;
        }

        public int OleDrop(IntPtr pDataObj, int grfKeyState, win32POINT pt, ref int pdwEffect)
        {
            DataObject o1 = new DataObject(Marshal.GetObjectForIUnknown(pDataObj));
            // The drop gets a fresh wrapper of the pointer OLE passes here. The effect is the one
            // OLE supplied, and pdwEffect is not changed.
            htmlEditor.OnDrop(o1, new Point(pt.x, pt.y), grfKeyState, (DragDropEffects)pdwEffect);
            IntPtr ptrUnk = Marshal.GetIUnknownForObject(dataObject);
            Guid g = new Guid(guidForIDataObject);

            Marshal.Release(dataObjectPtr);
            Marshal.QueryInterface(ptrUnk, ref g, out dataObjectPtr);
            Marshal.Release(dataObjectPtr);
            Marshal.Release(ptrUnk);
            dataObject = null;
            dataObjectPtr = IntPtr.Zero;
            return 0;
        }
        public int OleDragLeave()
        {
            // This guard skips the release when no drag entered or when OleDrop has already
            // cleared the fields, so the reference is never released twice.
            if (dataObject != null)
            {
                dataObject = null;
                Marshal.Release(dataObjectPtr);
                dataObjectPtr = IntPtr.Zero;
            }
            return 0;
        }
    }
}
