// Stands in for the DDay.iCal members that MyOE's EventItem.GetRecurrence calls: a component with a
// start and RRULEs, expanded into periods. The RRULE expansion (FREQ, INTERVAL, COUNT, UNTIL, BYDAY,
// BYMONTHDAY, BYMONTH) is done here, in local time.
using System;
using System.Collections.Generic;
using System.Globalization;
using DDay.iCal.DataTypes;

namespace DDay.iCal
{
	public class iCalendar
	{
	}
}

namespace DDay.iCal.DataTypes
{
	/// <summary>
	/// This stub holds only a DateTime with no time zone, unlike DDay.iCal's iCalDateTime, which
	/// also carries a TZID.
	/// </summary>
	public class iCalDateTime
	{
		public DateTime Value;

		public static implicit operator iCalDateTime(DateTime d)
		{
			return new iCalDateTime { Value = d };
		}
	}

	public class Period
	{
		public iCalDateTime StartTime;
	}

	/// <summary>An RRULE value, e.g. "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO,FR;COUNT=10".</summary>
	public class Recur
	{
		string freq = "DAILY";
		int interval = 1, count = int.MaxValue;
		DateTime until = DateTime.MaxValue;
		List<int> byMonth = new List<int>(), byMonthDay = new List<int>();
		List<KeyValuePair<int, DayOfWeek>> byDay = new List<KeyValuePair<int, DayOfWeek>>();
		static readonly string[] days = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

		public Recur(string rule)
		{
			foreach (string part in rule.Split(';'))
			{
				string[] kv = part.Split('=');
				if (kv.Length != 2) continue;
				string v = kv[1].Trim();
				switch (kv[0].Trim().ToUpperInvariant())
				{
					case "FREQ": freq = v.ToUpperInvariant(); break;
					case "INTERVAL": interval = int.Parse(v); break;
					case "COUNT": count = int.Parse(v); break;
					case "UNTIL":
						until = v.Length == 8 ? DateTime.ParseExact(v, "yyyyMMdd", null).AddDays(1).AddTicks(-1)
							: v.EndsWith("Z") ? DateTime.ParseExact(v, "yyyyMMdd'T'HHmmss'Z'", null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime()
							: DateTime.ParseExact(v, "yyyyMMdd'T'HHmmss", null);
						break;
					case "BYMONTH": foreach (string s in v.Split(',')) byMonth.Add(int.Parse(s)); break;
					case "BYMONTHDAY": foreach (string s in v.Split(',')) byMonthDay.Add(int.Parse(s)); break;
					case "BYDAY":
						foreach (string s in v.Split(','))
						{
							string d = s.Trim().ToUpperInvariant();
							int n = d.Length > 2 ? int.Parse(d.Substring(0, d.Length - 2)) : 0;
							byDay.Add(new KeyValuePair<int, DayOfWeek>(n, (DayOfWeek)Array.IndexOf(days, d.Substring(d.Length - 2))));
						}
						break;
				}
			}
		}

		/// <summary>Occurrence starts from start on, those between from and to.</summary>
		internal IEnumerable<DateTime> Evaluate(DateTime start, DateTime from, DateTime to)
		{
			int n = 0;
			DateTime weekStart = start.Date.AddDays(-(((int)start.DayOfWeek + 6) % 7));
			for (int i = 0; ; i++)
			{
				List<DateTime> set = new List<DateTime>();
				DateTime p;
				switch (freq)
				{
					case "DAILY":
						p = start.Date.AddDays((double)i * interval);
						set.Add(p);
						break;
					case "WEEKLY":
						p = weekStart.AddDays(7.0 * i * interval);
						for (int d = 0; d < 7; d++)
						{
							DateTime day = p.AddDays(d);
							if (byDay.Count == 0 ? day.DayOfWeek == start.DayOfWeek : byDay.Exists(x => x.Value == day.DayOfWeek))
								set.Add(day);
						}
						break;
					case "MONTHLY":
						p = new DateTime(start.Year, start.Month, 1).AddMonths(i * interval);
						Month(p, start, set, false);
						break;
					default:
						p = new DateTime(start.Year, 1, 1).AddYears(i * interval);
						if (byMonth.Count == 0 && byMonthDay.Count == 0 && byDay.Count > 0)
						{
							Days(p, p.AddYears(1), set);
							break;
						}
						for (int m = 1; m <= 12; m++)
							if (byMonth.Count > 0 ? byMonth.Contains(m) : byMonthDay.Count > 0 || m == start.Month)
								Month(p.AddMonths(m - 1), start, set, true);
						break;
				}
				if (p > to || p > until) yield break;
				set.Sort();
				foreach (DateTime day in set)
				{
					DateTime t = DateTime.SpecifyKind(day.Date + start.TimeOfDay, DateTimeKind.Local);
					if (t < start || (byMonth.Count > 0 && !byMonth.Contains(t.Month))) continue;
					if (freq == "DAILY" && (byMonthDay.Count > 0 && !MonthDays(t).Contains(t.Day) || byDay.Count > 0 && !byDay.Exists(x => x.Value == t.DayOfWeek))) continue;
					if (t > until || n++ >= count || t > to) yield break;
					if (t >= from) yield return t;
				}
			}
		}

		/// <summary>Days of one month by BYMONTHDAY and BYDAY, else the start's day.</summary>
		void Month(DateTime first, DateTime start, List<DateTime> set, bool yearly)
		{
			List<int> md = MonthDays(first);
			if (byDay.Count > 0)
			{
				List<DateTime> d = new List<DateTime>();
				Days(first, first.AddMonths(1), d);
				set.AddRange(d.FindAll(x => byMonthDay.Count == 0 || md.Contains(x.Day)));
			}
			else if (byMonthDay.Count > 0)
				foreach (int day in md) set.Add(first.AddDays(day - 1));
			else if (start.Day <= DateTime.DaysInMonth(first.Year, first.Month))
				set.Add(first.AddDays(start.Day - 1));
		}

		/// <summary>The BYMONTHDAY days of the month of d, negative ones counted from its end.</summary>
		List<int> MonthDays(DateTime d)
		{
			int last = DateTime.DaysInMonth(d.Year, d.Month);
			return byMonthDay.ConvertAll(x => x < 0 ? last + 1 + x : x);
		}

		/// <summary>The BYDAY days in [a, b): every such weekday, or the nth (from the end when negative).</summary>
		void Days(DateTime a, DateTime b, List<DateTime> set)
		{
			foreach (KeyValuePair<int, DayOfWeek> bd in byDay)
			{
				List<DateTime> all = new List<DateTime>();
				for (DateTime d = a; d < b; d = d.AddDays(1))
					if (d.DayOfWeek == bd.Value) all.Add(d);
				if (bd.Key == 0) set.AddRange(all);
				else
				{
					int k = bd.Key > 0 ? bd.Key - 1 : all.Count + bd.Key;
					if (k >= 0 && k < all.Count) set.Add(all[k]);
				}
			}
		}
	}
}

namespace DDay.iCal.Components
{
	public class RecurringComponent
	{
		List<Recur> rules = new List<Recur>();

		/// <summary>
		/// The parent and name are ignored in this stub, whereas in DDay.iCal the constructor
		/// attaches the component to the calendar and sets its name.
		/// </summary>
		public RecurringComponent(iCalendar parent, string name)
		{
		}

		public iCalDateTime DTStart;

		public iCalDateTime Start
		{
			get { return DTStart; }
			set { DTStart = value; }
		}

		public void AddRecurrence(Recur r)
		{
			rules.Add(r);
		}

		/// <summary>The occurrences starting between from and to, in order.</summary>
		public List<Period> Evaluate(DateTime from, DateTime to)
		{
			SortedDictionary<DateTime, Period> l = new SortedDictionary<DateTime, Period>();
			foreach (Recur r in rules)
				foreach (DateTime t in r.Evaluate(DTStart.Value, from, to))
					l[t] = new Period { StartTime = t };
			return new List<Period>(l.Values);
		}
	}
}
