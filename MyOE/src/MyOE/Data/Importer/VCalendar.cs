/*
 * Splits calendar text into events: once line endings are made CRLF, each body between
 * BEGIN:VEVENT and the next END:VEVENT is parsed by VEvent.FromString into VEventList.
 */
using System;
using System.Collections;

namespace MyOE.Data.Importer
{
	public class VCalendar
	{
		public ArrayList VEventList = new ArrayList();
		public VCalendar()
		{
		}
		
		public void FromString(string str)
		{
			int index = 0;
			//Replace all CR, LF and CRLF with "\r\n"
			str = str.Replace("\r\n","\n");
			// CRLF must be collapsed before a lone CR is replaced, otherwise "a\r\nb" would become
			// "a\n\nb" and gain an empty line.
			str = str.Replace("\r","\n");
			str = str.Replace("\n","\r\n");
			while ((index = str.IndexOf("BEGIN:VEVENT\r\n", index)) >= 0)
			{
				index += "BEGIN:VEVENT\r\n".Length;
				int lstart = index;
				int lend = str.IndexOf("END:VEVENT\r\n", index);
				AddEvent(str.Substring(lstart, lend - lstart));
				index = lend;
			}
		}
		
		private void AddEvent(string str)
		{
			this.VEventList.Add(VEvent.FromString(str));
		}
	}
}
