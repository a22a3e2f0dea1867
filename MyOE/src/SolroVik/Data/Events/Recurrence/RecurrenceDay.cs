/*
 * Daily recurrence block: reads Interval, Flags and Occurrences, and skips the first and third
 * 32-bit values.
 */
using System;
using System.IO;

namespace SolroVik.Data.Events.Recurrence {
	public class RecurrenceDay : Recurrence {
		protected override void ReadData(System.IO.BinaryReader reader) {
			reader.ReadInt32();
			Interval = reader.ReadInt32();
			reader.ReadInt32();
			Flags = reader.ReadInt32();
			Occurrences = reader.ReadInt32();
			base.ReadData(reader);
		}

		protected override int GetNeededBufferSize() {
			return 14 * 4 + 2 + base.GetNeededBufferSize();
		}
	}
}
