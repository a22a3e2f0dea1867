/*
 * Monthly recurrence block: six 32-bit values read and written in the same order, with Interval
 * second, DayOfMonth fourth, then Flags and Occurrences.
 */
using System;
using System.IO;

namespace SolroVik.Data.Events.Recurrence {
	public class RecurenceMonth : Recurrence {
		public int DayOfMonth;

		protected override int GetNeededBufferSize() {
			return 15 * 4 + 2 + base.GetNeededBufferSize();
		}

		protected override void ReadData(System.IO.BinaryReader reader) {
			reader.ReadInt32();
			Interval = reader.ReadInt32();
			reader.ReadInt32();
			DayOfMonth = reader.ReadInt32();
			Flags = reader.ReadInt32();
			Occurrences = reader.ReadInt32();
		}

		protected override void WriteData(System.IO.BinaryWriter writer) {
			// This value comes from Interval alone: Interval 2 gives ((2 * 7) - 1) * 24 * 60 =
			// 18720.
			writer.Write((uint)(((this.Interval * 7) - 1) * 24 * 60));
			writer.Write((uint)this.Interval);
			writer.Write((uint)0);
			writer.Write((uint)this.DayOfMonth);
			writer.Write((uint)this.Flags);
			writer.Write((uint)this.Occurrences);
		}



	}
}
