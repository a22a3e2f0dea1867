/*
 * Hooks MSHTML editor events so keys inside quoted text get extra handling. Only PreHandleEvent
 * acts. On keydown, Delete with Control alone calls DeleteUpToElementId with "signature". On
 * keypress, Enter goes to OnEnterKey. OnEnterKey finds the outermost blockquote around the caret.
 * It moves the markup from just before that blockquote up to the caret, inserts a paragraph styled
 * with InQuoteStyle after the moved part and puts the caret in it. Returning 1 leaves an event to
 * MSHTML's default handling, and returning 0 consumes it.
 */
using System;
using System.Collections.Generic;
namespace quavitra
{
    class MyOEHTMLEditDesigner : quavitra.IHTMLEditDesigner
    {
        private HtmlEditor _editor;

        public MyOEHTMLEditDesigner(HtmlEditor editor)
        {
            _editor = editor;
        }

        public int PreHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            switch (inEvtDispId)
            {

                case DISPID_EVENT.DISPID_IHTMLELEMENTEVENTS_ONKEYDOWN:
                    // ModifierKeys must equal Control exactly, so Ctrl+Shift+Delete does not
                    // match. The event still returns 1, so the Delete key itself also reaches the
                    // editor.
                    if (pIEventObj.keyCode == 46 && System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
                    {
                        OnDeleteQuote(pIEventObj);
                    }
                    break;
                case DISPID_EVENT.DISPID_IHTMLELEMENTEVENTS_ONKEYPRESS:
                    // Only Enter is intercepted. The result of OnEnterKey is returned, so whether
                    // MSHTML also handles the key depends on whether a blockquote was found.
                    if (pIEventObj.keyCode == 13)
                    {
                        return OnEnterKey(pIEventObj);
                    }
                    break;
            }
            return 1;
        }
        private void OnDeleteQuote(IHTMLEventObj pIEventObj)
        {
            _editor.DeleteUpToElementId("signature");
        }
        private int OnEnterKey(IHTMLEventObj pIEventObj)
        {
            List<IHTMLElement> hierarchy = new List<IHTMLElement>();
            _editor.SelectedHTML = "";

            IHTMLDocument2 doc = (IHTMLDocument2)_editor.Document;
            IDisplayServices pDisplayServices = (IDisplayServices)_editor.Document;
            IHTMLCaret pCaret = null;
            pDisplayServices.GetCaret(out pCaret);
            IMarkupServices2 pMarkupServices = (IMarkupServices2)_editor.Document;
            IMarkupPointer pPointerForCP = null;
            pMarkupServices.CreateMarkupPointer(out pPointerForCP);
            pCaret.MoveMarkupPointerToCaret(pPointerForCP);
            IHTMLElement el;
            pPointerForCP.CurrentScope(out el);
            // This collects the caret's scope and then each ancestor, innermost first, until
            // parentElement returns null at the root.
            while (el != null)
            {
                hierarchy.Add(el);
                el = el.parentElement;
            }
            IHTMLElement levelOneElement = null;
            // No break is used, so the last match wins. Because the list runs inward to outward,
            // that match is the outermost blockquote: with body > blockquote > blockquote > p, the
            // second-to-last entry is chosen.
            foreach (IHTMLElement h in hierarchy)
            {
                if (h.tagName.ToLower() == "blockquote")
                {
                    levelOneElement = h;
                }
            }
            if (levelOneElement != null)
            {
                IMarkupPointer pPointerASave;
                pMarkupServices.CreateMarkupPointer(out pPointerASave);
                pCaret.MoveMarkupPointerToCaret(pPointerForCP); //save cp

                // pPointerASave marks the caret and becomes the end of the range that is moved.
                pCaret.MoveMarkupPointerToCaret(pPointerASave);

                pPointerForCP.MoveAdjacentToElement(levelOneElement, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);

                IMarkupPointer pPointerEnd;
                pMarkupServices.CreateMarkupPointer(out pPointerEnd);

                pPointerEnd.MoveAdjacentToElement(levelOneElement, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);
                // With right gravity, the pointer stays after content inserted at its spot, so
                // after the Move it sits just past the moved markup.
                pPointerEnd.SetGravity(_POINTER_GRAVITY.POINTER_GRAVITY_Right);

                // The moved range runs from before the outer blockquote to the caret, and it is
                // moved to that same starting position.
                pMarkupServices.Move(pPointerForCP, pPointerASave, pPointerEnd);

                // The gravity is switched back to left before inserting, so the pointer does not
                // follow the new element.
                pPointerEnd.SetGravity(_POINTER_GRAVITY.POINTER_GRAVITY_Left);

                IHTMLElement htmlElement5;
                pMarkupServices.CreateElement(ELEMENT_TAG_ID.TAGID_P, "style='" + _editor.InQuoteStyle + "'", out htmlElement5);

                // Using the same pointer as start and end inserts the paragraph as an empty
                // element at that position.
                pMarkupServices.InsertElement(htmlElement5, pPointerEnd, pPointerEnd);
                // AfterBegin puts the pointer inside the new paragraph, so the caret lands in it
                // instead of beside it.
                pPointerEnd.MoveAdjacentToElement(htmlElement5, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);

                IDisplayPointer pDispPointer;
                pDisplayServices.CreateDisplayPointer(out pDispPointer);
                // The caret can only be placed through a display pointer, so one is created and
                // then moved to the markup position. The false argument asks for no scrolling.
                pCaret.MoveDisplayPointerToCaret(pDispPointer);
                pDispPointer.MoveToMarkupPointer(pPointerEnd, null);
                pCaret.MoveCaretToPointer(pDispPointer, false, CARET_DIRECTION.CARET_DIRECTION_SAME);
            }
            else 
            {
                // Without a blockquote ancestor, Enter is left entirely to MSHTML.
                return 1;
            }
            // Returning 0 here stops MSHTML from also applying its own Enter behavior after this
            // rearrangement.
            return 0;
        }
        public int PostHandleEvent(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            // This hook and the two below do no work and return 1, so MSHTML continues normally.
            return 1;
        }
        public int TranslateAccelerator(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return 1;
        }
        public int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj pIEventObj)
        {
            return 1;
        }
    }
}
