// Stands in for the profiler libraries' base of actions whose execution interceptors of the given kind may precede.
namespace JetBrains.Common.Util.Shell.Actions;

public abstract class InterceptableAction<TInterceptor> where TInterceptor : IActionInterceptor
{
}
