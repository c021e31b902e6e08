/*
 * Lists five ways a run is set up: start, attach, attach for monitoring, VS or manual.
 */
namespace DPA.Core.ShellComponents
{
  public enum ExecutionMode
  {
    Start,
    Attach,
    AttachMonitoring,
    VS,
    Manual
  }
}
