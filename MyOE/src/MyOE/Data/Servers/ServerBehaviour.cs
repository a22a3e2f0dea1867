/*
 * Choices for how a server is treated: leave messages on it, remove them from it, or disable it.
 */
namespace MyOE.Data.Servers
{
  public enum ServerBehaviour 
  { 
    LeaveMessageOnServer, 
    RemoveFromServer, 
    Disabled 
  }
}
