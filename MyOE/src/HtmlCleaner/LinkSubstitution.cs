/*
 * A plain value type holding two public strings, OldValue and NewValue.
 */
namespace HtmlCleaner
{
	public struct LinkSubstitution
	{
        public string OldValue;
        public string NewValue;
    }
}
