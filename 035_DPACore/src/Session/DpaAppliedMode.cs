/*
 * Lists the three states in which DPA can be applied to a run.
 */
namespace DPA.Core.Session
{
  public enum DpaAppliedMode
  {
    Disabled,
    EnabledAwaitProfiler,
    EnabledIgnoreProfiler,
  }
}
