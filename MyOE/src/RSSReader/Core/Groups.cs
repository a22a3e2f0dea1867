using System.Collections;

namespace RSSReader.Core
{
	/// <summary>
	///		Represents a collection of <see cref="Group"/> objects.
	/// </summary>
	public sealed class Groups : CollectionBase
	{
		public Group this[int index]
		{
			get { return (Group)InnerList[index]; }
		}

		public int Add(Group value)
		{
			return List.Add(value);
		}
	}
}
