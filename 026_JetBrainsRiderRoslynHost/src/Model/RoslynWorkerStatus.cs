/*
 * The Roslyn worker's status, shown by the status bar icon.
 */
namespace JetBrains.Rider.Model
{
  public enum RoslynWorkerStatus
  {
    Progress,
    Success,
    Issues,
    Disabled,
    Failure
  }
}
