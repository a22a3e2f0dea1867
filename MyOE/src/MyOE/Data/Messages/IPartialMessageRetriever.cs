using MyOE.Utils;

namespace MyOE.Data.Messages
{
  /// <summary>
  /// this class provide info to complete a "partial" message into a full message
  /// </summary>
  public interface IPartialMessageRetriever
  {
    /// <summary>
    /// Returns the complete message for a message that was only partly downloaded.
    /// </summary>
    MessageItem RetrieveFullMessage(MessageItem msg, IProgressNotification notification);
  }
}
