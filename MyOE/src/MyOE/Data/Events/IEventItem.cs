using System.Drawing;
using MyOE.UI.Controls;

namespace MyOE.Data.Events
{
	public interface IEventItem : IItem
	{
		Image Icon { get; }
	}

	/// <summary>
	/// The events of the calendars, as the plug-ins get them.
	/// </summary>
	public interface IEventRepository
	{
	}
}
