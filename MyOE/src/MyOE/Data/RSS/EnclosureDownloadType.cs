/*
 * Choices for an RSS enclosure: skip it, store it in the database, or save it under My Documents.
 */
namespace MyOE.Data.RSS
{
  public enum EnclosureDownloadType 
  { 
    DoNotDownload, 
    InDatabase, 
    InMyDocuments 
  }
	
}
