/*
 * Common contract for expanding occurrences and for converting a recurrence from and to bytes.
 */
using System;

namespace SolroVik.Data.Events.Recurrence {
	public interface IEventRecurrence {
		EventDate[] GetOccurrences(DateTime start, DateTime end);
		IEventRecurrence CreateFromByte(DateTime eventbegindate, DateTime eventenddate, byte[] b);
		byte[] GetBytes();
	}
}
