using JetBrains.Common.Util.Shell.Actions;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  /// <summary>
  /// Interceptor of the profiler's IDE actions: runs before each of them executes.
  /// </summary>
  public interface IDotTraceActionInterceptor : IActionInterceptor
  {
  }
}
