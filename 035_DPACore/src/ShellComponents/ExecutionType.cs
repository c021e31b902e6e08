/*
 * Lists three kinds of execution: run, debug or profiler.
 */
namespace DPA.Core.ShellComponents
{
  public enum ExecutionType
  {
    Run,
    Debug,
    Profiler
  }
}
