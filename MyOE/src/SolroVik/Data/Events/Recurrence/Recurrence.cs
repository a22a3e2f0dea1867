/*
 * Reads and writes a binary recurrence record and expands it into occurrences. FromBuffer picks a
 * subclass by the stored type code and lets its ReadData read the type-specific block, which sits
 * between the common header and the exception lists. ToBuffer writes the same layout and calls
 * WriteData for that block. GetOccurrences asks the subclass for the matching days and then
 * applies the Exceptions list to each one.
 */
using System;
using System.Collections;
using System.IO;

namespace SolroVik.Data.Events.Recurrence {
	public class Recurrence : IEventRecurrence {
		public int Interval;
		public int Flags;
		public int Occurrences;
		public int ExceptionCount;
		public int ModifiedCount;
		public DateTime StartDate;
		public DateTime EndDate;
		public DateTime PatternStartDate;
		public DateTime PatternEndDate;
		/// <summary>
		/// Only FromBuffer sets this; otherwise it keeps the enum default, RecursDaily, and
		/// ToBuffer writes that.
		/// </summary>
		RecurrenceType _type;

		public IEventRecurrence CreateFromByte(DateTime eventbegindate, DateTime eventenddate, byte[] b) {
			return Recurrence.FromBuffer(b);
		}
		public byte[] GetBytes() {
			return ToBuffer();
		}
		/// <summary>
		/// Subclasses return the matching days as DateTime values; the base returns null, which
		/// GetOccurrences turns into an empty array.
		/// </summary>
		internal virtual ArrayList GetOccurrencesInternal(DateTime start, DateTime end) { return null; }
		/// <summary>
		/// Whole minutes between StartDate and EndDate, truncated: 09:30 to 10:45 gives 75.
		/// </summary>
		public int Duration {
			get {
				return (int)(EndDate - StartDate).TotalMinutes;
			}
		}

		ArrayList Exceptions = new ArrayList();
		public virtual EventDate[] GetOccurrences(DateTime start, DateTime end) {

			if (start < PatternStartDate)
				start = PatternStartDate;
			if (end > PatternEndDate)
				end = PatternEndDate;

			ArrayList list = GetOccurrencesInternal(start, end);
			if (list == null)
				return new EventDate[0];
			ArrayList result = new ArrayList();

			foreach (DateTime date in list) {
				// A day that has an exception is dropped when the exception is deleted; otherwise
				// it is replaced by the exception's own start and end.
				ExceptionDate d = GetException(date);
				if (d != null) {
					if (!d.Deleted) {
						EventDate e = new EventDate(d.StartDate, d.EndDate);
						result.Add(e);
					}
					continue;
				}
				// Otherwise the day is kept and StartDate supplies the time: with 09:30 and a
				// Duration of 75, the occurrence runs from 09:30 to 10:45.
				DateTime newdate = new DateTime(date.Year, date.Month, date.Day, StartDate.Hour, StartDate.Minute, StartDate.Second);
				EventDate d2 = new EventDate(newdate, newdate.AddMinutes(Duration));
				result.Add(d2);
			}

			return (EventDate[])result.ToArray(typeof(EventDate));
		}


		public Recurrence() { }

		// virtual methods
		protected virtual void ReadData(BinaryReader reader) { }
		protected virtual void WriteData(BinaryWriter writer) { }
		/// <summary>
		/// For ExceptionCount 2 and ModifiedCount 1 this gives 8 + 4 + 8 + 2 + 14 = 36, and
		/// RecurrenceDay adds 58 to that.
		/// </summary>
		protected virtual int GetNeededBufferSize() {
			int n = 0;
			// Exception
			n += 8 + ModifiedCount * 4 + ExceptionCount * 4;
			// modifications
			n += 2 + ModifiedCount * 14;
			return n;
		}


		// buffer
		public byte[] ToBuffer() {
			// The buffer is never smaller than 104 bytes, so the 94 above becomes 104; unused
			// bytes stay zero.
			int size = GetNeededBufferSize();
			if (size < 104)
				size = 104;

			byte[] buffer = new byte[size];

			MemoryStream ms = new MemoryStream(buffer, true);
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((ushort)(0x3004));
			w.Write((ushort)(0x3004));

			// A monthly rule with Interval 12 gets a different code from other monthly rules; a
			// type without a case throws NotImplementedException.
			switch (_type) {
				case RecurrenceType.RecursDaily:
					w.Write((ushort)0x200a);
					break;
				case RecurrenceType.RecursWeekly:
					w.Write((ushort)0x200b);
					break;
				case RecurrenceType.RecursMonthly:
					if (Interval == 12)
						w.Write((ushort)0x200d);
					else
						w.Write((ushort)0x200c);
					break;
				case RecurrenceType.RecursMonthNth:
					w.Write((ushort)0x200c);
					break;
				default:
					throw new NotImplementedException("Recurrence type not implemetned");
			}
			w.Write((uint)_type);

			// write data
			WriteData(w);

			w.Write((uint)0);

			// Exceptions
			w.Write((uint)ExceptionCount);
			// The counts come from the fields but the entries come from Exceptions, so both must
			// agree for FromBuffer to read the buffer back.
			foreach (ExceptionDate d in Exceptions)
				w.Write(DateTimeToMinute(d.OriginalDate.Date));

			w.Write((uint)ModifiedCount);
			// Only exceptions that are not deleted go into the modified list, each written by its
			// original date.
			foreach (ExceptionDate d in Exceptions) {
				if (!d.Deleted) {
					w.Write(DateTimeToMinute(d.OriginalDate.Date));
				}
			}

			w.Write(DateTimeToMinute(PatternStartDate));
			w.Write(DateTimeToMinute(PatternEndDate));
			w.Write((uint)0x3005);
			w.Write((uint)0x3005);

			w.Write(DateTimeToMinute(StartDate));
			w.Write(DateTimeToMinute(EndDate));
			w.Write((ushort)ModifiedCount);

			// One record per modified exception: start, end and original date in minutes, plus a
			// zero 16-bit value, which makes the 14 bytes that FromBuffer reads.
			foreach (ExceptionDate d in Exceptions) {
				if (!d.Deleted) {
					w.Write((uint)DateTimeToMinute(d.StartDate));
					w.Write((uint)DateTimeToMinute(d.EndDate));
					w.Write((uint)DateTimeToMinute(d.OriginalDate));
					w.Write((ushort)0);
				}
			}

			return buffer;
		}

		/// <summary>
		/// Matches on the calendar day only, ignoring the time, and returns the first match or
		/// null.
		/// </summary>
		public ExceptionDate GetException(DateTime date) {
			foreach (ExceptionDate d in Exceptions) {
				if (d.OriginalDate.Date == date.Date) {
					return d;
				}
			}
			return null;
		}

		/// <summary>
		/// Minutes elapsed since the base date built here, truncated to int; one day after that
		/// base gives 1440, and seconds are lost.
		/// </summary>
		public static int DateTimeToMinute(DateTime date) {
			return (int)(date - new DateTime(1601, 01, 01)).TotalMinutes;
		}
		public static DateTime MinuteToDateTime(int minute) {
			if (minute < 0)
				return DateTime.MinValue;
			return new DateTime(1601, 01, 01).AddMinutes(minute);
		}

		public static Recurrence FromBuffer(byte[] b) {
			if (b == null)
				return null;
			BinaryReader r = new BinaryReader(new MemoryStream(b));
			r.ReadInt16();
			r.ReadInt16();
			int version = r.ReadInt16();
			RecurrenceType type = (RecurrenceType)r.ReadInt32();

			// create recurrence
			Recurrence result = null;
			switch (type) {
				case RecurrenceType.RecursDaily:
					result = new RecurrenceDay();
					break;
				case RecurrenceType.RecursWeekly:
					result = new RecurenceWeek();
					break;
				case RecurrenceType.RecursMonthly:
					result = new RecurenceMonth();
					break;
				case RecurrenceType.RecursMonthNth:
					result = new RecurenceMonthNth();
					break;
				case RecurrenceType.RecursYearly:
					result = new RecurenceYear();
					break;
				case RecurrenceType.RecursYearNth:
					result = new RecurenceYear();
					break;
			}
			result._type = type;

			// read data
			result.ReadData(r);
			r.ReadInt32();

			// Exceptions
			result.ExceptionCount = r.ReadInt32();
			for (int i = 0; i < result.ExceptionCount; i++) {
				// Each exception starts out deleted, with StartDate at MinValue; only a matching
				// modification record below gives it times.
				ExceptionDate e = new ExceptionDate(Recurrence.MinuteToDateTime(r.ReadInt32()));
				result.Exceptions.Add(e);
			}

			result.ModifiedCount = r.ReadInt32();
			// These are skipped here because each original date is read again with its
			// modification record below.
			for (int i = 0; i < result.ModifiedCount; i++) {
				r.ReadInt32();
			}
			result.PatternStartDate = Recurrence.MinuteToDateTime(r.ReadInt32());
			result.PatternEndDate = Recurrence.MinuteToDateTime(r.ReadInt32());
			r.ReadInt32();
			r.ReadInt32();
			result.StartDate = Recurrence.MinuteToDateTime(r.ReadInt32());
			result.EndDate = Recurrence.MinuteToDateTime(r.ReadInt32());
			r.ReadInt16();

			for (int i = 0; i < result.ModifiedCount; i++) {
				// A read that throws, such as one past the end of the buffer, skips that record
				// and the loop goes on.
				try {
					DateTime start = Recurrence.MinuteToDateTime(r.ReadInt32());
					DateTime end = Recurrence.MinuteToDateTime(r.ReadInt32());
					DateTime origin = Recurrence.MinuteToDateTime(r.ReadInt32());
					r.ReadInt16();
					ExceptionDate date = result.GetException(origin);
					// An original day that has no exception is added as a new ExceptionDate, which
					// counts as deleted because its StartDate stays unset.
					if (date == null) {
						result.Exceptions.Add(new ExceptionDate(origin));
						continue;
					}
					date.StartDate = start;
					date.EndDate = end;
					date.OriginalDate = origin;
				} catch { }
			}
			return result;
		}


	}
}
