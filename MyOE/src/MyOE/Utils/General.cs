/*
 * Builds a printable copy of an HTML mail and gathers shared property values from several objects.
 * HtmlMailPrinter stores escaped label/value rows through AddHeader. Print loads the document into
 * a hidden editor control on the parent form, inserts the generated title and header table at the
 * start of its body, prints, and always removes and disposes the control afterwards.
 * PropertyCollector keeps the first value seen for each readable, writable, non-indexed property
 * of the added objects. It flags properties whose values differ, and writing a value through its
 * indexer pushes that value to every collected object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using MyOE.Data;
using MyOE.Net;

namespace MyOE.Utils
{
	public class HtmlMailPrinter
	{
		private Form _parent;
		private string _title;
		private string _document;
		/// <summary>
		/// Rows in the order they were added; GenerateHeader emits them in that order.
		/// </summary>
		private List<Header> _headers = new List<Header>();

		public HtmlMailPrinter(string document, Form frm)
		{
			this._document = document;
			this._parent = frm;
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		} 

		/// <summary>
		/// Returns the title span followed by a two-column table with one row per stored header;
		/// with no headers the table is empty. Labels and values are inserted as already escaped by
		/// AddHeader, while Title is inserted as is.
		/// </summary>
		public string GenerateHeader()
		{
			StringBuilder strBuf = new StringBuilder();
			strBuf.Append("<span style='font-family: arial; font-size: 15pt; color: black; border-bottom: solid 3px black; width: 100%'>");
			strBuf.Append(this.Title);
			strBuf.Append("</span>");

			strBuf.Append("<table style='width:100%; font-family: arial; font-size: 9pt; border:none;'>");
			foreach( Header header in this._headers ) {
				strBuf.Append("<tr style='border:none;'>");
				strBuf.Append("<td style='font-weight: bold; border:none;' valign='top'>");
				strBuf.Append(header.Label);
				strBuf.Append("</td><td>");
				strBuf.Append(header.Value);
				strBuf.Append("</td>");
				strBuf.Append("</tr>");
			}
			strBuf.Append("</table><br/>");

			return strBuf.ToString();
		}

		public void AddHeader(string label, string value)
		{
			this._headers.Add(new Header(HTMLize(label), HTMLize(value)));
		}

		/// <summary>
		/// Example: "a&lt;b&gt;&amp;c" becomes "a&amp;lt;b&amp;gt;&amp;amp;c".
		/// </summary>
		private string HTMLize(string label)
		{
			// The ampersand must be replaced first, or the "&" in "&lt;" and "&gt;" would be
			// escaped a second time.
			label = label.Replace("&", "&amp;");
			label = label.Replace("<", "&lt;");
			label = label.Replace(">", "&gt;");
			return label;
		}

		/// <summary>
		/// Joins the DisplayID of each address with ", ", so two addresses give "A, B"; an empty
		/// array gives an empty value.
		/// </summary>
		public void AddHeader(string label, MailAddress[] mas)
		{
			StringBuilder strBuf = new StringBuilder();
			foreach( MailAddress ma in mas ) {
				if( strBuf.Length != 0 ) {
					strBuf.Append(", ");
				}
				strBuf.Append(ma.DisplayID);
			}
			this.AddHeader(label, strBuf.ToString());
		}

		protected quavitra.HtmlEditor CreateTempWebBrowser()
		{
			quavitra.HtmlEditor browser = new quavitra.HtmlEditor();
			browser.ReloadMshtml();
			browser.LoadDocument(this._document);

			//Wait for the page to complete loading. Not a perfect mechanism,
			//but is better than forcing the user to wait for the page to load.
			while (browser.ReadyState != "complete") {
				Application.DoEvents();
			}

			browser.Width = 500;
			browser.Height = 500;
			browser.Dock = DockStyle.Fill;
			browser.Visible = false;

			this._parent.Controls.Add(browser);
			
			browser.HtmlDocument2.CreateElement("div");
			// Prepends the header block inside the loaded body, so it prints above the mail
			// content.
			browser.HtmlDocument2.GetBody().insertAdjacentHTML("afterBegin", this.GenerateHeader());
			return browser;
		}

		public void DeleteTempBrowser(quavitra.HtmlEditor browser)
		{
			this._parent.Controls.Remove(browser);
			browser.Dispose();
		}

		public void Print(string template, bool bPreview, bool bShowUI)
		{
			quavitra.HtmlEditor browser = null;
			try {
				browser = CreateTempWebBrowser();
				// A preview always shows the print UI, whatever bShowUI was passed.
				if( bPreview ) {
					bShowUI = true;
				}
				browser.Print(bPreview, template, bShowUI);
			} finally {
				DeleteTempBrowser(browser);
			}
		}

		public class Header
		{
			private string _label;
			private string _value;

			public Header(string label, string value)
			{
				this._label = label;
				this._value = value;
			}

			public string Label
			{
				get { return _label; }
				set { _label = value; }
			}
			public string Value
			{
				get { return _value; }
				set { _value = value; }
			}
		}
	}

	/// <summary>
	/// Allows Multiple selection
	/// </summary>
	public class PropertyCollector
	{
		private Hashtable _data = new Hashtable(); 
		private System.Collections.ArrayList _objectList = new System.Collections.ArrayList();
		/// <summary>
		/// Field name to true once two added objects disagree on that property; the flag is never
		/// cleared.
		/// </summary>
		private Hashtable _hasMultipleValue = new Hashtable();

		public PropertyCollector()
		{
		}

		public bool HasMultipleValue(string fieldname)
		{
			// Unknown names and names whose values all matched report false.
			if( _hasMultipleValue[fieldname] == null ) {
				return false;
			}
			return (bool)_hasMultipleValue[fieldname];
		}

		public void AddObject(object obj)
		{
			// Each object is collected once; adding the same object again changes nothing.
			if( _objectList.IndexOf(obj) >= 0 ) {
				return;
			}
			this._objectList.Add(obj);
			System.Reflection.PropertyInfo[] pis = obj.GetType().GetProperties();
			foreach( System.Reflection.PropertyInfo pi in pis ) {
				if( pi.GetIndexParameters().Length == 0 && pi.CanRead && pi.CanWrite ) {
					// A property already stored, even with a null value, is only compared
					// against the next object's value.
					if( this._data.ContainsKey(pi.Name) ) {
						// object.Equals treats two nulls as equal and otherwise uses the stored
						// value's Equals.
						if( !object.Equals(this[pi.Name], pi.GetValue(obj, null)) ) {
							this._hasMultipleValue[pi.Name] = true;
						}
						continue;
					}
					// Storing through the indexer also writes the value back to each collected
					// object that has a property of this name.
					this[pi.Name] = pi.GetValue(obj, null);
				}
			}
		}

		public void AddObjects(object[] objs)
		{
			foreach( object obj in objs ) {
				this.AddObject(obj);
			}
		}

		public void AddObjects(System.Collections.ArrayList list)
		{
			foreach( object obj in list ) {
				this.AddObject(obj);
			}
		}

		public object this[string fieldname]
		{
			get { return this._data[fieldname]; }
			set
			{
				this._data[fieldname] = value;
				foreach( object obj in this._objectList ) {
					try {
						// Objects without a property of this name, or that reject the value, are
						// skipped silently.
						obj.GetType().GetProperty(fieldname).SetValue(obj, value, null);
					} catch(Exception) {

					}
				}
			}
		}
	}
}
