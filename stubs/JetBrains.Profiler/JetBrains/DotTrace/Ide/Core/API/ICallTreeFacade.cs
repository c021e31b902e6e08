// Stands in for the profiler's IDE core: the call tree of an opened snapshot as the IDE's actions reach it.
namespace JetBrains.DotTrace.Ide.Core.API;

public interface ICallTreeFacade
{
}
