/*
 * Day bitmask and recurrence kind codes; the mask values are powers of two, so several days
 * combine with |.
 */
using System;

namespace SolroVik.Data.Events.Recurrence {

	[Flags()]
	public enum DayOfWeekMask : int {
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
	}

	public enum RecurrenceType : int {
		RecursDaily = 0,
		RecursWeekly = 1,
		RecursMonthly = 2,
		RecursMonthNth = 3,
		RecursYearly = 5,
		RecursYearNth = 6,
	}
}
