// Stands in for the IDE's store of the solution's caches on disk.

namespace JetBrains.ProjectModel.Caches;

public interface ISolutionCaches
{
}
