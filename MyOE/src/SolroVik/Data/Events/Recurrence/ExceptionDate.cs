/*
 * Records one changed occurrence of a recurring event, keyed by its original date. A new instance
 * counts as deleted, because its start stays at DateTime.MinValue until StartDate is set.
 */
using System;

namespace SolroVik.Data.Events.Recurrence {
	public class ExceptionDate {
		DateTime _originalDate;
		/// <summary>
		/// Deleted is computed rather than stored, so setting StartDate to any value other than
		/// MinValue clears it.
		/// </summary>
		public bool Deleted { get { return StartDate == DateTime.MinValue; } }
		DateTime _startDate = DateTime.MinValue;
		DateTime _endDate = DateTime.MaxValue;

		public ExceptionDate(DateTime date) {
			_originalDate = date;
		}
		public DateTime OriginalDate {
			get { return _originalDate; }
			set { _originalDate = value; }
		}
		public DateTime StartDate {
			get { return _startDate; }
			set { _startDate = value; }
		}
		public DateTime EndDate {
			get { return _endDate; }
			set { _endDate = value; }
		}
	}
}
