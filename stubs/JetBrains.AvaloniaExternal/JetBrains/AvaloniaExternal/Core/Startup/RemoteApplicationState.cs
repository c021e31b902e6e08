// Stands in for the UI host core's states of the remote UI process as the IDE sees it.
namespace JetBrains.AvaloniaExternal.Core.Startup
{
  public enum RemoteApplicationState
  {
    Initializing,
    Running,
    Error
  }
}
