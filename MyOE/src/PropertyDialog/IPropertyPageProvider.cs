/*
 * Exposes a set of property pages and a method to signal updates.
 */
namespace PropertyDialog
{
	public interface IPropertyPageProvider
	{
		PropertyPage[] PropertyPages { get; }
		void NotifyUpdate();
	}
}
