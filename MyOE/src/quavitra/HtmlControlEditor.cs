using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace quavitra
{
    /// <summary>
    /// The HTML editor as a control of a dialog: the editor with its context menu (edit commands,
    /// image insertion, the owner's spelling items) and the dialog's drag and drop.
    /// </summary>
    public class HtmlControlEditor : UserControl
    {
        public delegate void ContextMenuCallBack(ContextMenuStrip menu);

        /// <summary>Raised once a loaded document can be walked.</summary>
        public event EventHandler EditorReady;
        public event EventHandler CustomAddImage;
        /// <summary>Raised instead of a paste when the clipboard holds an image.</summary>
        public event EventHandler CustomAddImageFromClipboard;
        /// <summary>Lets the owner add its spelling items each time the context menu opens.</summary>
        public event ContextMenuCallBack FillSpellingMenu;

        public HtmlControlEditor()
        {
            IgnoreWords = new List<string>();
            Editor = new HtmlEditor();
            Editor.Dock = DockStyle.Fill;
            Editor.DragOver += delegate(object s, DragEventArgs e) { OnDragOver(e); };
            Editor.DragDrop += delegate(object s, DragEventArgs e) { OnDragDrop(e); };
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Opening += delegate(object s, CancelEventArgs e)
            {
                menu.Items.Clear();
                menu.Items.Add("Cut", null, delegate { Cut(); });
                menu.Items.Add("Copy", null, delegate { Copy(); });
                menu.Items.Add("Paste", null, delegate { Paste(); });
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add("Insert image...", null, delegate { Raise(CustomAddImage); });
                if (FillSpellingMenu != null)
                    FillSpellingMenu(menu);
                e.Cancel = false;
            };
            Editor.Surface.ContextMenuStrip = menu;
            Controls.Add(Editor);
        }

        public HtmlEditor Editor { get; private set; }
        /// <summary>Words the spelling check passes over.</summary>
        public List<string> IgnoreWords { get; private set; }

        public bool Dirty { get { return Editor.Dirty; } set { Editor.Dirty = value; } }
        public bool SpellCheckingEnabled { get { return Editor.SpellCheckingEnabled; } set { Editor.SpellCheckingEnabled = value; } }
        public string DictionaryPath { get { return Editor.DictionaryPath; } set { Editor.DictionaryPath = value; } }
        public string SelectedHTML { get { return Editor.SelectedHTML; } set { Editor.SelectedHTML = value; } }

        public void LoadDocument(string html)
        {
            Editor.LoadDocument(html);
            Raise(EditorReady);
        }

        public string GetDocumentSource() { return Editor.GetDocumentSource(); }

        public void SelectAll() { Editor.SelectAll(); }
        public void Undo() { Editor.Undo(); }
        public void Redo() { Editor.Redo(); }
        public void Cut() { Editor.Cut(); }
        public void Copy() { Editor.Copy(); }

        public void Paste()
        {
            if (Clipboard.ContainsImage())
                Raise(CustomAddImageFromClipboard);
            else
                Editor.Paste();
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
