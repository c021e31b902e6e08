/*
 * Lists the thread states that SetThreadStateFilter accepts, including a NotSelected value.
 */
namespace JetBrains.DotTrace.Api.Viewer
{
  public enum ThreadState
  {
    NotSelected,
    Running,
    Waiting
  }
}
