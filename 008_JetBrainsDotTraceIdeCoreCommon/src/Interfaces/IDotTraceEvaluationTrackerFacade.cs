/*
 * Lets callers report that a tracked entity has been used.
 */
namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public interface IDotTraceEvaluationTrackerFacade
  {
    void FireEntityUsed();
  }
}
