// Stands in for the UI host core's protocol enum of the states of the remote UI process as the IDE sees it.
namespace JetBrains.Rider.Model
{
  public enum RemoteApplicationState
  {
    Initializing,
    Running,
    Error
  }
}
