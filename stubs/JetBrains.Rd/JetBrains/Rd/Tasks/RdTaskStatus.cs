// Stands in for the protocol framework's RdTaskStatus: how a remote call ended.
namespace JetBrains.Rd.Tasks
{
  public enum RdTaskStatus
  {
    Success,
    Canceled,
    Faulted
  }
}
