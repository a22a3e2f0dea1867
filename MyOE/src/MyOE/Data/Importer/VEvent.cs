/*
 * Parses one calendar event block into a table of property values keyed by property name. Attendee
 * and organizer lines are kept apart, as mail addresses in four lists sorted by role. The
 * constructor unfolds continuation lines, splits each line into name, parameters and value, and
 * decodes quoted-printable values. Dates are parsed against a fixed list of formats. The end date
 * comes from DTEND, or else from DURATION, or else from the start date.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using MyOE.Utils;

namespace MyOE.Data.Importer
{
	internal class VEvent
	{
		/// <summary>
		/// Tries each pattern exactly, using a new DateTimeFormatInfo, which has invariant English
		/// day and month names, and throws when none fits. For example, "20240101T090000" matches
		/// "yyyyMMdd\THHmmss", and "Mon, 1 Jan 2024 09:00:00" matches the third pattern.
		/// </summary>
		static public DateTime ParseDate(string date) {
			date = date.Trim();
			return DateTime.ParseExact(date, new string[] {
					"ddd, d MMM yyyy HH:mm:ss zzz",
					"d MMM yyyy HH:mm:ss zzz",
					"ddd, d MMM yyyy HH:mm:ss",
					"d MMM yyyy HH:mm:ss",
					"ddd, d MMM yyyy HH.mm.ss zzz",
					"d MMM yyyy HH.mm.ss zzz",
					"ddd, d MMM yyyy HH.mm.ss",
					"d MMM yyyy HH.mm.ss",
					"ddd, d MMM yyyy H:mm:ss zzzz",
					"d MMM yyyy H:mm:ss zzz",
					"ddd, d MMM yyyy HH:mm:ss",
					"d MMM yyyy H:mm:ss",
					"ddd, d MMM yyyy HH.mm.ss zzz",
					"d MMM yyyy H.mm.ss zzz",
					"ddd, d MMM yyyy HH.mm.ss",
					//Google Agenda
					"yyyyMMdd\\THHmmssz",
					"yyyyMMdd\\THHmmss",
					"yyyyMMdd\\THHmmzz",
					"yyyyMMdd%THHmmssZ",
					"yyyyMMdd"
				}, new System.Globalization.DateTimeFormatInfo(), System.Globalization.DateTimeStyles.None);
			}
		public DateTime BeginDate {
			get {
				// DTSTART is parsed again on every read.
				return ParseDate((string)Properties["DTSTART"]);
			}
		}
		public DateTime EndDate {
			get {
				// With no DTEND the end is derived from DURATION, e.g. DTSTART 20240101T090000
				// with PT1H30M gives 10:30. With neither, an all-day event lasts one day and any other
				// ends at its start.
				if (Properties["DTEND"] == null) {
					if (Properties["DURATION"] == null) {
						return Properties["WHOLEDAY"] != null ? BeginDate.AddDays(1) : BeginDate;
					}
					return BeginDate + ParseDuration((string)Properties["DURATION"]);
				} else {
					return ParseDate((string)Properties["DTEND"]);
				}
			}
		}
		/// <summary>
		/// Reads the leading digits as a number and removes them from the string passed by
		/// reference. For example, "12H30M" returns 12 and leaves "H30M". It returns -1 when the
		/// string is empty or does not start with a digit.
		/// </summary>
		private static int GetNumber(ref string str) {
			if (str == null || str.Length == 0)
			{
				return -1;
			}
			if (!Char.IsDigit(str[0]))
			{
				return -1;
			}
			int result = 0;
			while (Char.IsDigit(str[0]))
			{
				result = (result * 10) + int.Parse(str[0].ToString());
				str = str.Substring(1);
			}
			return result;
		}
		/// <summary>
		/// Removes a leading sign and then the first letter, the period marker, and deletes every
		/// "T". It then reads pairs of a number and a unit letter. For example, "PT1H30M" becomes
		/// "1H30M", giving 1 hour and then 30 minutes, which is 1:30.
		/// </summary>
		private TimeSpan ParseDuration(string p) {

			if( p[0] == '-' || p[0] == '+' ) {
				p = p.Substring(1);
			}
			p = p.Substring(1);
			// The units are added to a fixed reference date, and the difference is returned as the
			// span.
			DateTime dt = new DateTime(2000,1,1,0,0,0);

			p = p.Replace("T","");

			int i = 0;
			while ((i = GetNumber(ref p)) != -1) {
				if (p[0] == 'W') {
					// weeks
					dt = dt.AddDays(i*7);
				} else if (p[0] == 'D') {
					// days
					dt = dt.AddDays(i);
				} else if (p[0] == 'H') {
					// Hours;
					dt = dt.AddHours(i);
				} else if (p[0] == 'M') {
					// Minutes;
					dt = dt.AddMinutes(i);
				} else if (p[0] == 'S') {
					// Seconds;
					dt = dt.AddSeconds(i);
				}
				// Steps past the unit letter to the next number.
				p = p.Substring(1);
			}
			return (dt - new DateTime(2000,1,1,0,0,0));
		}
		/// <summary>
		/// Keys are property names such as DTSTART or SUMMARY. A repeated name holds all its values
		/// joined by CRLF. WHOLEDAY is added when the start carries VALUE=DATE.
		/// </summary>
		public Hashtable Properties = new Hashtable();
		private ArrayList _AttendeeList = new ArrayList();
		public MailAddress[] Attendee {
			get {
				return (MailAddress[])_AttendeeList.ToArray(typeof(MailAddress));
			}
		}

		/// <summary>
		/// Returns attendees, owners, organizers and delegates, in that order.
		/// </summary>
		public ArrayList RelatedPeople {
			get {
				ArrayList list = new ArrayList();
				list.AddRange(_AttendeeList);
				list.AddRange(_OwnerList);
				list.AddRange(_OrganizerList);
				list.AddRange(_DelegateList);
				return list;
			}
		}

		private ArrayList _OwnerList = new ArrayList();
		public MailAddress[] Owner {
			get {
				return (MailAddress[])_OwnerList.ToArray(typeof(MailAddress));
			}
		}
		private ArrayList _OrganizerList =new ArrayList();
		public MailAddress[] Organizer {
			get {
				return (MailAddress[])_OrganizerList.ToArray(typeof(MailAddress));
			}
		}
		private ArrayList _DelegateList=new ArrayList();
		public MailAddress[] Delegate {
			get {
				return (MailAddress[])_DelegateList.ToArray(typeof(MailAddress));
			}
		}
		public string Title {
			get {
				return (string)Properties["SUMMARY"];
			}
		}
		/// <summary>
		/// X-GUID wins over UID when both are present.
		/// </summary>
		public string Guid {
			get {
				if (Properties["X-GUID"] == null) {
					return (string)Properties["UID"];
				}
				return (string)Properties["X-GUID"];
			}
		}
		
		public string Description {
			get {
				return (string)Properties["DESCRIPTION"];
			}
		}
		public string Location {
			get {
				return (string)Properties["LOCATION"];
			}
		}
		public string Recurrence {
			get {
				return (string)Properties["RRULE"];
			}
		}

		/// <summary>
		/// Unfolds lines that continue with a tab or space, removes soft line breaks ending in "=",
		/// and reduces all line ends to "\n". Parsing stops at the first BEGIN:VTIMEZONE line, so
		/// nothing after it is read.
		/// </summary>
		private VEvent(string str)
		{
			str = str.Trim();
			str = str.Replace("\r\n\t","");
			str = str.Replace("\r\n ","");
			str = str.Replace("=\r\n","");
			str = str.Replace("\r\n","\n");
			
			string[] lines = str.Split((char)'\n');
			string DTSTARTHeader;
			string subheader;
			string lineContent;
			foreach (string line in lines) {
				
				if (line.StartsWith("BEGIN:VTIMEZONE")) {
					return;
				}
				
				DTSTARTHeader = "";
				subheader = "";
				lineContent= "";

				// Lines whose first colon is at position 0, or that have no colon, are skipped. A
				// semicolon before the colon separates the name from its parameters. For example,
				// "DTSTART;VALUE=DATE:20240101" gives name DTSTART, parameters VALUE=DATE and
				// value 20240101.
				if (line.IndexOf(":")>0) {
					if (line.IndexOf(";")>0 && line.IndexOf(";")<line.IndexOf(":")) {
						DTSTARTHeader = line.Substring(0, line.IndexOf(";"));
						subheader = line.Substring(line.IndexOf(";")+1, line.IndexOf(":")-line.IndexOf(";")-1);
					} else {
						DTSTARTHeader = line.Substring(0, line.IndexOf(":"));
					}
					// The value starts after the name, the parameters, the colon, and the
					// semicolon when parameters exist.
					lineContent = line.Substring(DTSTARTHeader.Length + subheader.Length+1+(subheader.Length==0?0:1),line.Length - DTSTARTHeader.Length - subheader.Length- 1 - (subheader.Length==0?0:1));
					if (subheader.IndexOf("ENCODING=QUOTED-PRINTABLE")>=0) {
						lineContent = Utils.Message.Common.QDecode(UTF8Encoding.UTF8, lineContent);
						lineContent = lineContent.Replace("\\\"", "\"");
					}

					if (DTSTARTHeader =="DTSTART" && line.Contains("VALUE=DATE")) {
						Properties.Add("WHOLEDAY","1");
					}

					// ATTENDEE lines are sorted by their ROLE parameter, and lines without one go
					// to the plain attendee list; the "MAILTO:" prefix is removed.
					if (DTSTARTHeader == "ATTENDEE") {
						if (subheader.IndexOf("ROLE=OWNER")>=0) {
							_OwnerList.Add(new MailAddress(lineContent.Replace("MAILTO:","")));
						} else if (subheader.IndexOf("ROLE=ORGANIZER")>=0) {
							_OrganizerList.Add(new MailAddress(lineContent.Replace("MAILTO:","")));
						} else if (subheader.IndexOf("ROLE=DELEGATE")>=0) {
							_DelegateList.Add(new MailAddress(lineContent.Replace("MAILTO:","")));						
						} else {
							_AttendeeList.Add(new MailAddress(lineContent.Replace("MAILTO:","")));
						}
					} else
						if (DTSTARTHeader == "ORGANIZER") {						
							_OrganizerList.Add(new MailAddress(lineContent.Replace("MAILTO:","")));
					} else {
						// Other values have escaped commas restored and \n or \N turned into CRLF.
						lineContent = lineContent.Replace("\\,", ",");
						lineContent = lineContent.Replace("\\n", "\r\n");
						lineContent = lineContent.Replace("\\N", "\r\n");
						if (Properties.ContainsKey(DTSTARTHeader)) {
							Properties[DTSTARTHeader] = Properties[DTSTARTHeader] + "\r\n" + lineContent;
						} else {
							Properties.Add(DTSTARTHeader, lineContent);
						}
					}
				}
			}
		}
		
		public static VEvent FromString(string str) {
			return new VEvent(str);
		}
	}
}
