using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MshtmlStandIn;

namespace quavitra
{
    /// <summary>
    /// The HTML editor. It hosts the editing engine (MSHTML on Windows, here the text surface of
    /// MshtmlStandIn) and gives the program the document, the selection, drops and printing.
    /// </summary>
    public class HtmlEditor : Control
    {
        internal readonly Surface Surface = new Surface();

        public event BeforeNavigateEventHandler BeforeNavigate;
        public event BeforePasteHandler BeforePaste;
        public event BeforeShortcutEventHandler BeforeShortcut;

        public HtmlEditor()
        {
            Surface.Dock = DockStyle.Fill;
            Surface.AllowDrop = true;
            Surface.TextChanged += delegate { Dirty = true; };
            Surface.DragOver += delegate(object s, DragEventArgs e) { e.Effect = DropAllowed(new DataObject(e.Data), new Point(e.X, e.Y), e.KeyState); };
            Surface.DragDrop += delegate(object s, DragEventArgs e) { OnDrop(new DataObject(e.Data), new Point(e.X, e.Y), e.KeyState, e.Effect); };
            Surface.KeyDown += delegate(object s, KeyEventArgs e)
            {
                if (e.Control && BeforeShortcut != null)
                {
                    BeforeShortcutEventArgs args = new BeforeShortcutEventArgs(e.KeyData);
                    BeforeShortcut(this, args);
                    e.SuppressKeyPress = args.Cancel;
                }
            };
            Surface.LinkClicked += delegate(object s, LinkClickedEventArgs e)
            {
                BeforeNavigateEventArgs args = new BeforeNavigateEventArgs(e.LinkText);
                if (BeforeNavigate != null)
                    BeforeNavigate(this, args);
                if (!args.Cancel)
                {
                    // The shell opens the link; a system without a handler leaves it unopened.
                    try { System.Diagnostics.Process.Start(e.LinkText); } catch (Win32Exception) { }
                }
            };
            Controls.Add(Surface);
        }

        /// <summary>Style of the paragraph that Enter opens inside a quote; no single quote in it.</summary>
        public string InQuoteStyle { get; set; }
        public bool SpellCheckingEnabled { get; set; }
        public string DictionaryPath { get; set; }
        /// <summary>Set by every edit the user makes; the owner clears it.</summary>
        public bool Dirty { get; set; }

        public object Document { get { return Surface.Document; } }
        public MshtmlStandIn.Document HtmlDocument2 { get { return Surface.Document; } }
        public string ReadyState { get { return Surface.Document.ReadyState; } }

        /// <summary>Starts the engine again on an empty document.</summary>
        public void ReloadMshtml() { Surface.Load(""); }
        public void LoadDocument(string html) { Surface.Load(html); }
        /// <summary>The document's HTML, or null before a document is loaded.</summary>
        public string GetDocumentSource() { return Surface.Document.Source; }

        public string SelectedHTML
        {
            get { return Surface.SelectedText; }
            set { Surface.SelectedText = value ?? ""; }
        }

        public Element GetElementById(string id) { return Surface.Document.GetElementById(id); }
        public List<Element> GetElementsById(string id) { return Surface.Document.GetElementsById(id); }
        public Element GetBody() { return Surface.Document.GetBody(); }
        public void MoveCaretInsideElement(Element element) { Surface.MoveCaretInside(element); }

        /// <summary>Deletes from the caret up to the element with that id (Ctrl+Delete in a quote).</summary>
        public void DeleteUpToElementId(string id)
        {
            Element element = GetElementById(id);
            if (element != null)
                Surface.DeleteUpTo(element);
        }

        public void SelectAll() { Surface.SelectAll(); }
        public void Undo() { Surface.Undo(); }
        public void Redo() { Surface.Redo(); }
        public void Cut() { Surface.Cut(); }
        public void Copy() { Surface.Copy(); }

        public void Paste()
        {
            BeforePasteArgs args = new BeforePasteArgs();
            if (BeforePaste != null)
                BeforePaste(this, args);
            if (!args.Cancel)
                Surface.Paste();
        }

        /// <summary>
        /// The template is MSHTML's print template page; the text surface prints its text as it is.
        /// </summary>
        public void Print(bool preview, string template, bool showUI)
        {
            Surface.Print(preview, showUI);
        }

        /// <summary>Asks the DragOver handlers which effect a drop at that point would have.</summary>
        public DragDropEffects DropAllowed(DataObject data, Point pt, int keyState)
        {
            DragEventArgs e = new DragEventArgs(data, keyState, pt.X, pt.Y, DragDropEffects.All, DragDropEffects.None);
            OnDragOver(e);
            return e.Effect;
        }

        public void OnDrop(DataObject data, Point pt, int keyState, DragDropEffects effect)
        {
            OnDragDrop(new DragEventArgs(data, keyState, pt.X, pt.Y, effect, effect));
        }
    }

    public class BeforeNavigateEventArgs : CancelEventArgs
    {
        public BeforeNavigateEventArgs(string url) { Url = url; }
        public string Url { get; private set; }
    }

    public class BeforePasteArgs : CancelEventArgs
    {
    }

    public class BeforeShortcutEventArgs : CancelEventArgs
    {
        public BeforeShortcutEventArgs(Keys key) { Key = key; }
        public Keys Key { get; private set; }
    }
}
