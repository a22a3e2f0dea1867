/*
 * Converts a System.DayOfWeek value to the one DayOfWeekMask bit for that day. A plain cast would
 * not work, because Sunday is 0 in one enum and 1 in the other.
 */
using System;

namespace SolroVik.Data.Events.Recurrence {
	public class Helper {
		public static DayOfWeekMask DayOfWeekToDayOfWeekMask(DayOfWeek day) {
			// Any value outside the seven days gives 0, an empty mask.
			if (day == DayOfWeek.Monday)
				return DayOfWeekMask.Monday;
			else if (day == DayOfWeek.Tuesday)
				return DayOfWeekMask.Tuesday;
			else if (day == DayOfWeek.Wednesday)
				return DayOfWeekMask.Wednesday;
			else if (day == DayOfWeek.Thursday)
				return DayOfWeekMask.Thursday;
			else if (day == DayOfWeek.Friday)
				return DayOfWeekMask.Friday;
			else if (day == DayOfWeek.Saturday)
				return DayOfWeekMask.Saturday;
			else if (day == DayOfWeek.Sunday)
				return DayOfWeekMask.Sunday;
			else
				return 0;
		}
	}
}
