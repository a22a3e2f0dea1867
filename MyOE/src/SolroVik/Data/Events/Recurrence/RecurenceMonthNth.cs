/*
 * Month-nth recurrence block: Interval comes second, then after one skipped value the weekday
 * mask, the instance number, Flags and Occurrences.
 */
using System;
using System.IO;

namespace SolroVik.Data.Events.Recurrence {
	public class RecurenceMonthNth : Recurrence {
		public int Instances;
		public DayOfWeekMask ReccuringDays;

		protected override void ReadData(System.IO.BinaryReader reader) {
			reader.ReadInt32();
			Interval = reader.ReadInt32();
			reader.ReadInt32();
			ReccuringDays = (DayOfWeekMask)reader.ReadInt32();
			Instances = reader.ReadInt32();
			Flags = reader.ReadInt32();
			Occurrences = reader.ReadInt32();
			base.ReadData(reader);
		}

		protected override int GetNeededBufferSize() {
			// Adds 66 bytes for its own block to the exception sizes that the base counts.
			return 16 * 4 + 2 + base.GetNeededBufferSize();
		}
	}
}
