namespace MyOE.Data.Archiving
{
  /// <summary>
  /// What happens to items older than their allowed age; None leaves them in place.
  /// </summary>
  public enum ArchivingAction
  {
    None, 
    Delete,
    ToTrash,
    Archive,
    RemoveAttachment
  }

  public interface IArchivable
  {
    /// <summary>
    /// return the number of day older than the older item allowed !
    /// </summary>
    int AllowedAgeForUnreadItems
    {
      get;
      set;
    }

    /// <summary>
    /// return the number of day older than the older item allowed !
    /// </summary>
    int AllowedAgeForReadItems
    {
      get;
      set;
    }

    void ArchiveNow(ArchivingInformation informations);

    ArchivingAction ActionForReadItems
    {
      get;
      set;
    }

    ArchivingAction ActionForUnreadItems
    {
      get;
      set;
    }

    bool UseDefaultArchvingSettings
    {
      get;
      set;
    }
      
    /// <summary>
    /// Lets a folder turn down archiving even though it implements this interface.
    /// </summary>
    bool SupportArchiving();

    void Commit();
  }
}
