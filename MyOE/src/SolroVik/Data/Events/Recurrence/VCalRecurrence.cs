/*
 * Parses and rebuilds text recurrence rules such as "W1 MO TH #10". CreateFromByte decodes the
 * bytes, picks a subclass from the one- or two-letter prefix, and passes the rest to that
 * subclass's constructor. The constructor stores the event's begin and end and then calls Parse.
 * Parse reads the interval, then the pattern tokens, then a last token that is either a '#' count
 * or an end date. ToVCalString writes them back in the same order.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

namespace SolroVik.Data.Events.Recurrence
{
	public abstract class VCalRecurrence : IEventRecurrence
	{
		DateTime _endDate = DateTime.MaxValue;
		DateTime _eventBeginDate;
		DateTime _eventEndDate;
		int _interval = -1;
		/// <summary>
		/// Starts at 0 and ParseEndDate sets it to -1; the ToVCalString overrides write a '#' count
		/// when it is 0 or more and the end date otherwise.
		/// </summary>
		int _Occurrence;

		public VCalRecurrence() {}

		public EventDate[] GetOccurrences(DateTime start, DateTime end) { return null; }
		public IEventRecurrence CreateFromByte(DateTime eventbegindate, DateTime eventenddate, byte[] b) {
			string str = Encoding.Default.GetString(b);
			// "W1 MO TH #10" becomes a weekly rule parsed from "1 MO TH #10"; any prefix not
			// matched below returns null.
			if (str[0] == 'D')
				return new VCalRecurrenceDaily(eventbegindate, eventenddate, str.Substring(1).Trim());
			if (str[0] == 'W')
				return new VCalRecurrenceWeekly(eventbegindate, eventenddate, str.Substring(1).Trim());
			if (str[0] == 'M' && str.Length > 1 && str[1] == 'P')
				return new VCalRecurrenceMonthlyByPos(eventbegindate, eventenddate, str.Substring(2).Trim());
			if (str[0] == 'M' && str.Length > 1 && str[1] == 'D')
				return new VCalRecurrenceMonthlyByDay(eventbegindate, eventenddate, str.Substring(2).Trim());
			if (str[0] == 'Y' && str.Length > 1 && str[1] == 'M')
				return new VCalRecurrenceYearlyByMonth(eventbegindate, eventenddate, str.Substring(2).Trim());
			if (str[0] == 'Y' && str.Length > 1 && str[1] == 'D')
				return new VCalRecurrenceYearlyByDay(eventbegindate, eventenddate, str.Substring(2).Trim());
			return null;
		}
		public byte[] GetBytes() { return null; }

		public abstract void Parse(string str);

		public DateTime EndDate {
			get { return _endDate; }
			set { _endDate = value; }
		}
		public DateTime EventBeginDate {
			get { return _eventBeginDate; }
			set { _eventBeginDate = value; }
		}
		public DateTime EventEndDate {
			get { return _eventEndDate; }
			set { _eventEndDate = value; }
		}
		/// <summary>
		/// Setting Occurrence to -1 marks the rule as ending by date for ToVCalString.
		/// </summary>
		protected void ParseEndDate(string enddate) {
			EndDate = IsoDateToDateTime(enddate.Trim());
			Occurrence = -1;
		}
		public int Interval {
			get { return _interval; }
			set { _interval = value; }
		}
		public int Occurrence {
			get { return _Occurrence; }
			set { _Occurrence = value; }
		}
		/// <summary>
		/// Drops the leading character, so "#10" gives 10; if the rest is not a number, int.Parse
		/// throws FormatException.
		/// </summary>
		protected void ParseOccurrence(string occurrence) {
			occurrence = occurrence.Trim();
			occurrence = occurrence.Substring(1);
			Occurrence = int.Parse(occurrence);
		}

		public virtual string ToVCalString() { return null; }
		/// <summary>
		/// Tries each pattern in turn: digits for the date, a literal T, then the time, with some
		/// forms adding a zone offset or a trailing Z. If none matches, it throws FormatException.
		/// </summary>
		public DateTime IsoDateToDateTime(string date) {
			date = date.Trim();
			string[] formats = { "yyyyMMdd\\THHmmssz", "yyyyMMdd\\THHmmss", "yyyyMMdd\\THHmmzz", "yyyyMMdd\\THHmmsszz", "yyyyMMdd%THHmmssZ" };
			return DateTime.ParseExact(date, formats, new DateTimeFormatInfo(), DateTimeStyles.None);
		}
		/// <summary>
		/// Always writes seconds and no zone, which matches the second parse pattern, so the output
		/// reads back through IsoDateToDateTime.
		/// </summary>
		public string DateTimeToIsoDate(DateTime date) {
			return date.ToString("yyyyMMdd\\THHmmss");
		}

		/// <summary>
		/// Maps one two-letter day token to its bit; any other token, such as "1+" or "#3", gives
		/// 0, which callers use to find where a day list ends.
		/// </summary>
		protected static DayOfWeekMask VCalStringToDayOfWeekMask(string part) {
			DayOfWeekMask dayofweek = 0;
			if (part == "MO")
				dayofweek |= DayOfWeekMask.Monday;
			else if (part == "TU")
				dayofweek |= DayOfWeekMask.Tuesday;
			else if (part == "WE")
				dayofweek |= DayOfWeekMask.Wednesday;
			else if (part == "TH")
				dayofweek |= DayOfWeekMask.Thursday;
			else if (part == "FR")
				dayofweek |= DayOfWeekMask.Friday;
			else if (part == "SA")
				dayofweek |= DayOfWeekMask.Saturday;
			else if (part == "SU")
				dayofweek |= DayOfWeekMask.Sunday;
			return dayofweek;
		}
		/// <summary>
		/// ORs every token from start onward, and non-day tokens add nothing, so
		/// ["1","MO","FR","#5"] from index 1 gives Monday|Friday, which is 34.
		/// </summary>
		protected static DayOfWeekMask VCalStringToDayOfWeekMask(string[] part, int start) {
			DayOfWeekMask dayofweek = 0;
			for (int i = start; i < part.Length; i++)
				dayofweek |= VCalStringToDayOfWeekMask(part[i]);
			return dayofweek;
		}
		/// <summary>
		/// Writes the days in a fixed order, Monday to Sunday, each after a space: Monday|Friday
		/// gives " MO FR", and an empty mask gives an empty string.
		/// </summary>
		protected static string DayOfWeekMaskToVCalString(DayOfWeekMask dayofweek) {
			string ret = "";
			if (dayofweek != 0) {
				if ((dayofweek & DayOfWeekMask.Monday) == DayOfWeekMask.Monday)
					ret += " MO";
				if ((dayofweek & DayOfWeekMask.Tuesday) == DayOfWeekMask.Tuesday)
					ret += " TU";
				if ((dayofweek & DayOfWeekMask.Wednesday) == DayOfWeekMask.Wednesday)
					ret += " WE";
				if ((dayofweek & DayOfWeekMask.Thursday) == DayOfWeekMask.Thursday)
					ret += " TH";
				if ((dayofweek & DayOfWeekMask.Friday) == DayOfWeekMask.Friday)
					ret += " FR";
				if ((dayofweek & DayOfWeekMask.Saturday) == DayOfWeekMask.Saturday)
					ret += " SA";
				if ((dayofweek & DayOfWeekMask.Sunday) == DayOfWeekMask.Sunday)
					ret += " SU";
			}
			return ret;
		}
	}

	public class VCalRecurrenceDaily : VCalRecurrence
	{
		public VCalRecurrenceDaily() {}
		public VCalRecurrenceDaily(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		/// <summary>
		/// For "2 #5", Interval becomes 2 and Occurrence becomes 5.
		/// </summary>
		public override void Parse(string str) {
			string[] part = str.Split(' ');
			Interval = int.Parse(part[0]);
			// The second token is either an occurrence count starting with '#' or an end date; a
			// rule with only an interval keeps the defaults.
			if (part.Length < 2)
				return;
			if (part[1][0] == '#')
				ParseOccurrence(part[1]);
			else
				ParseEndDate(part[1]);
		}
		public override string ToVCalString() {
			// Occurrence defaults to 0; a rule parsed with an end date sets it negative and is
			// written with the date.
			if (Occurrence >= 0)
				return "D" + Interval.ToString() + " #" + Occurrence.ToString();
			return "D" + Interval.ToString() + " " + DateTimeToIsoDate(EndDate);
		}
	}

	public class VCalRecurrenceWeekly : VCalRecurrence
	{
		DayOfWeekMask DayOfWeek;

		public VCalRecurrenceWeekly() {}
		public VCalRecurrenceWeekly(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		public override void Parse(string str) {
			string[] part = str.Split(' ');
			Interval = int.Parse(part[0]);
			DayOfWeek = VCalStringToDayOfWeekMask(part, 1);
			// A trailing '#' token is a count; otherwise a last token that is not a day name is an
			// end date, while "1 MO" keeps the defaults.
			if (part[part.Length-1][0] == '#')
				ParseOccurrence(part[part.Length-1]);
			else if (part.Length > 1 && VCalStringToDayOfWeekMask(part[part.Length-1]) == 0)
				ParseEndDate(part[part.Length-1]);
		}
		public override string ToVCalString() {
			// The day list already starts with a space, so "1 MO WE #4" parsed above comes back as
			// "W1 MO WE #4".
			string dow = DayOfWeekMaskToVCalString(DayOfWeek);
			if (Occurrence >= 0)
				return "W" + Interval.ToString() + dow + " #" + Occurrence.ToString();
			return "W" + Interval.ToString() + dow + " " + DateTimeToIsoDate(EndDate);
		}
	}

	public class VCalRecurrenceMonthlyByPos : VCalRecurrence
	{
		PosPattern[] _patterns;
		public PosPattern[] Patterns {
			get { return _patterns; }
			set { _patterns = value; }
		}
		/// <summary>
		/// One position group: Plus and Minus flag week numbers 0 to 5, and DayOfWeek holds the
		/// days they apply to; Parse throws IndexOutOfRangeException for a number above 5.
		/// </summary>
		public class PosPattern
		{
			public bool[] Plus = new bool[6];
			public bool[] Minus = new bool[6];
			public DayOfWeekMask DayOfWeek;
			/// <summary>
			/// Writes the flagged numbers in ascending order, each index's '+' before its '-', then
			/// the day names, so Plus[1] with Monday gives " 1+ MO".
			/// </summary>
			public override string ToString() {
				string str = "";
				for (int i = 0; i < Plus.Length; i++) {
					if (Plus[i])
						str += " " + i.ToString() + "+";
					if (Minus[i])
						str += " " + i.ToString() + "-";
				}
				str += DayOfWeekMaskToVCalString(DayOfWeek);
				return str;
			}
		}

		public VCalRecurrenceMonthlyByPos() {}
		/// <summary>
		/// EventBeginDate must be set before Parse runs, because Parse falls back on it when week
		/// numbers or day names are missing.
		/// </summary>
		public VCalRecurrenceMonthlyByPos(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		/// <summary>
		/// Trace of "1 1+ MO #3": Interval is 1, "1+" opens a pattern and sets Plus[1], and "MO"
		/// sets Monday. "#3" ends the day list and opens no new pattern, so it becomes the count 3.
		/// </summary>
		public override void Parse(string str) {
			string[] part = str.Split(' ');
			Interval = int.Parse(part[0]);
			// pos
			int i = 1;
			// pettern collection
			ArrayList pattern = new ArrayList();
			// A token opens a new pattern only when it ends with '+' or '-', such as "1+" or "2-".
			while (part[i].EndsWith("+") || part[i].EndsWith("-")) {
				// create one
				PosPattern p = new PosPattern();
				pattern.Add(p);
				bool found = false;
				while (char.IsDigit(part[i][0]) && (part[i].EndsWith("+") || part[i].EndsWith("-"))) {
					int l = int.Parse(part[i].Substring(0, part[i].Length - 1));
					if (part[i][part[i].Length-1] == '+') {
						p.Plus[l] = true;
						found = true;
					} else if (part[i][part[i].Length-1] == '-') {
						p.Minus[l] = true;
						found = true;
					}
					// proximo dia
					i++;
				}
				// se nao tiver nenhum dia definido, pega do month-day
				if (!found) {
					// Week number of the event's day within its month: day 15 gives (15 + 6) / 7 =
					// 3, and days 29 to 31 give 5.
					int j = (EventBeginDate.Day + 6) / 7;
					p.Plus[j] = true;
				}
				DayOfWeekMask day;
				while ((day = VCalStringToDayOfWeekMask(part[i])) != 0) {
					i++;
					p.DayOfWeek |= day;
				}
				// With no day names, the pattern uses the weekday of the event's begin date.
				if (p.DayOfWeek == 0)
					p.DayOfWeek |= Helper.DayOfWeekToDayOfWeekMask(EventBeginDate.DayOfWeek);
			}
			Patterns = (PosPattern[])pattern.ToArray(typeof(PosPattern));
			if (part[part.Length-1][0] == '#')
				ParseOccurrence(part[part.Length-1]);
			else
				ParseEndDate(part[part.Length-1]);
		}
		/// <summary>
		/// Patterns stays null after the parameterless constructor, so it must be set before this
		/// is called.
		/// </summary>
		public override string ToVCalString() {
			string pattern = "";
			for (int i = 0; i < Patterns.Length; i++)
				pattern += Patterns[i].ToString();
			if (Occurrence >= 0)
				return "MP" + Interval.ToString() + pattern + " #" + Occurrence.ToString();
			return "MP" + Interval.ToString() + pattern + " " + DateTimeToIsoDate(EndDate);
		}
	}
	public class VCalRecurrenceMonthlyByDay : VCalRecurrence
	{
		/// <summary>
		/// Numbers from tokens with a '+' suffix or no suffix go to Plus, those with '-' go to
		/// Minus, and "LD" becomes Minus 1.
		/// </summary>
		public int[] Plus;
		public int[] Minus;
		public VCalRecurrenceMonthlyByDay() {}
		public VCalRecurrenceMonthlyByDay(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		public override void Parse(string str) {
			string[] part = str.Split(' ');
			Interval = int.Parse(part[0]);
			// pos
			int i = 1;
			// pettern collection
			ArrayList plus = new ArrayList();
			ArrayList minus = new ArrayList();
			// Stops at a token that starts with '#' or at the last token, which is left for the
			// count or end date; "1 1 15 LD #6" gives Plus [1, 15], Minus [1] and Occurrence 6.
			while (part[i][0] != '#' && i < part.Length - 1) {
				if (part[i] == "LD")
					minus.Add(1);
				else if (part[i][part[i].Length-1] == '-') {
					str = part[i].Substring(0, part[i].Length-1);
					minus.Add(int.Parse(str));
				} else if (part[i][part[i].Length-1] == '+') {
					str = part[i].Substring(0, part[i].Length-1);
					plus.Add(int.Parse(str));
				} else
					plus.Add(int.Parse(part[i]));
				i++;
			}
			Plus = (int[])plus.ToArray(typeof(int));
			Minus = (int[])minus.ToArray(typeof(int));
			if (part[part.Length-1][0] == '#')
				ParseOccurrence(part[part.Length-1]);
			else
				ParseEndDate(part[part.Length-1]);
		}
		/// <summary>
		/// Writes all Plus values, then all Minus values, each with a suffix, so the rule above
		/// comes back as "MD1 1+ 15+ 1- #6".
		/// </summary>
		public override string ToVCalString() {
			string pattern = "";
			for (int i = 0; i < Plus.Length; i++)
				pattern += " " + Plus[i].ToString() + "+";
			for (int i = 0; i < Minus.Length; i++)
				pattern += " " + Minus[i].ToString() + "-";
			if (Occurrence >= 0)
				return "MD" + Interval.ToString() + pattern + " #" + Occurrence.ToString();
			return "MD" + Interval.ToString() + pattern + " " + DateTimeToIsoDate(EndDate);
		}
	}

	public class VCalRecurrenceYearly : VCalRecurrence
	{
		/// <summary>
		/// Plain numbers between the interval and the last token; "1 6 12 #3" gives Plus [6, 12]
		/// and a count of 3.
		/// </summary>
		public int[] Plus;

		public VCalRecurrenceYearly() {}
		public override void Parse(string str) {
			string[] part = str.Split(' ');
			Interval = int.Parse(part[0]);
			// pos
			int i = 1;
			ArrayList plus = new ArrayList();
			while (part[i][0] != '#' && i < part.Length - 1) {
				plus.Add(int.Parse(part[i]));
				i++;
			}
			Plus = (int[])plus.ToArray(typeof(int));
			if (part[part.Length-1][0] == '#')
				ParseOccurrence(part[part.Length-1]);
			else
				ParseEndDate(part[part.Length-1]);
		}
	}

	public class VCalRecurrenceYearlyByDay : VCalRecurrence
	{
		public VCalRecurrenceYearlyByDay() {}
		public VCalRecurrenceYearlyByDay(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		/// <summary>
		/// Reads nothing, so Interval stays -1, Occurrence 0 and EndDate MaxValue.
		/// </summary>
		public override void Parse(string str) {}
	}

	public class VCalRecurrenceYearlyByMonth : VCalRecurrenceYearly
	{
		public VCalRecurrenceYearlyByMonth() {}
		public VCalRecurrenceYearlyByMonth(DateTime eventbegindate, DateTime eventenddate, string str) {
			EventBeginDate = eventbegindate;
			EventEndDate = eventenddate;
			Parse(str);
		}
		/// <summary>
		/// Writes each Plus number after a space, so the rule above comes back as "YM1 6 12 #3".
		/// </summary>
		public override string ToVCalString() {
			string p = "";
			for (int i = 0; i < Plus.Length; i++)
				p += " " + Plus[i].ToString();
			if (Occurrence >= 0)
				return "YM" + Interval.ToString() + p + " #" + Occurrence.ToString();
			return "YM" + Interval.ToString() + p + " " + DateTimeToIsoDate(EndDate);
		}
	}
}
