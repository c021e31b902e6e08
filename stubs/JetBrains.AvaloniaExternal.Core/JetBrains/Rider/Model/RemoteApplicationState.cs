// Stands in for the out-of-process UI framework's states of a UI process as the IDE backend sees it.
namespace JetBrains.Rider.Model;

public enum RemoteApplicationState
{
  Initializing,
  Running,
  Error,
}
