/*
 * Yearly recurrence with no fields of its own, so GetOccurrences returns an empty array.
 */
namespace SolroVik.Data.Events.Recurrence {
	public class RecurenceYear : Recurrence {

	}
}
