/*
 * Holds one concrete occurrence as a begin and end DateTime pair.
 */
using System;

namespace SolroVik.Data.Events.Recurrence {
	public class EventDate {
		public DateTime Begin;
		public DateTime End;
		public EventDate(DateTime begin, DateTime end) {
			Begin = begin;
			End = end;
		}
	}
}
