/*
 * States of a process row; new rows start at Running.
 */
namespace JetBrains.Rider.Model
{
  public enum RdControllerProcessStatus
  {
    Running,
    Profiling,
    Backuping,
    Dropped,
    Terminating,
    Removed
  }
}
