using System;
using System.Collections;
using System.IO;

namespace SolroVik.Data.Events.Recurrence {
	/// <summary>
	/// Weekly binary rule; the day mask selects the weekdays on which it repeats.
	/// </summary>
	public class RecurenceWeek : Recurrence {
		public DayOfWeekMask ReccuringDays;

		protected override void ReadData(System.IO.BinaryReader reader) {
			reader.ReadInt32();
			Interval = reader.ReadInt32();
			reader.ReadInt32();
			ReccuringDays = (DayOfWeekMask)reader.ReadInt32();
			Flags = reader.ReadInt32();
			Occurrences = reader.ReadInt32();
			base.ReadData(reader);
		}
		/// <summary>
		/// Walks each day from start to end inclusive. A day matches when its bit is set in the mask;
		/// a combined mask such as Monday|Friday adds each of its days. With an Interval of n, only
		/// every n-th week from the week (Sunday first) of PatternStartDate counts.
		/// </summary>
		internal override System.Collections.ArrayList GetOccurrencesInternal(DateTime start, DateTime end) {
			ArrayList result = new ArrayList();
			DateTime firstWeek = PatternStartDate.Date.AddDays(-(int)PatternStartDate.DayOfWeek);
			// One date per step, at the time of day of start.
			for (; start <= end; start = start.AddDays(1)) {
				if (Interval > 1 && (start.Date - firstWeek).Days / 7 % Interval != 0) {
					continue;
				}
				if ((ReccuringDays & DayOfWeekMask.Monday) != 0 && start.DayOfWeek == DayOfWeek.Monday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Tuesday) != 0 && start.DayOfWeek == DayOfWeek.Tuesday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Wednesday) != 0 && start.DayOfWeek == DayOfWeek.Wednesday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Thursday) != 0 && start.DayOfWeek == DayOfWeek.Thursday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Friday) != 0 && start.DayOfWeek == DayOfWeek.Friday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Saturday) != 0 && start.DayOfWeek == DayOfWeek.Saturday) {
					result.Add(start);
				} else if ((ReccuringDays & DayOfWeekMask.Sunday) != 0 && start.DayOfWeek == DayOfWeek.Sunday) {
					result.Add(start);
				}
			}
			return result;
		}

		protected override int GetNeededBufferSize() {
			return 15 * 4 + 2 + base.GetNeededBufferSize();
		}

		protected override void WriteData(System.IO.BinaryWriter writer) {
			// Leading field written as minutes: an interval of 1 gives ((1*7)-1)*24*60 = 8640.
			writer.Write((uint)(((this.Interval * 7) - 1) * 24 * 60));
			writer.Write((uint)this.Interval);
			writer.Write((uint)0);
			writer.Write((uint)this.ReccuringDays);
			writer.Write((uint)this.Flags);
			writer.Write((uint)this.Occurrences);
		}
	}
}
