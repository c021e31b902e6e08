/*
 * Lets a caller switch the can-start-profiling state on or off.
 */
namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public interface ICanStartProfilingFacade
  {
    void SetCanStart(bool enabled);
  }
}
