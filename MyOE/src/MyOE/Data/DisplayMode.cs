using System;

namespace MyOE.Data
{
	/// <summary>
	/// How a repository's items are drawn.
	/// </summary>
	public enum DisplayMode
	{
		SmallImage,
		Detail,
		SimpleView,
		LoadOption2,
		Message_Threaded,
		small_Icon,
		Multiple,
		Single,
		Preview
	}

	/// <summary>
	/// How a repository sorts and groups its items. The list names a grouping by the message
	/// field, MessageComparer by what it compares: the two names of one grouping are one value.
	/// </summary>
	public enum GroupingType
	{
		None,
		WithoutGrouping,
		Priority,
		Threaded,
		Subject,
		AccountName,
		ReceivedDate,
		Date = ReceivedDate,
		SenderName,
		From = SenderName,
		SenderAddress,
		Mail = SenderAddress,
		ToName,
		To = ToName,
		ToAddress,
		ToMail = ToAddress,
		AttachmentSize,
		Size = AttachmentSize
	}

	/// <summary>
	/// Thrown by IsValid when an item can't be stored as it is.
	/// </summary>
	public class ItemValidityException : Exception
	{
		public ItemValidityException(string message) : base(message) { }
	}
}
