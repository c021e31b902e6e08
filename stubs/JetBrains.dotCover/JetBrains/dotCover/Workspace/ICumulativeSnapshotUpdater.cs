// Stands in for the coverage engine's updater that adds rebuilt assemblies' data to the workspace's snapshot.
using System.Threading.Tasks;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;

namespace JetBrains.dotCover.Workspace;

public interface ICumulativeSnapshotUpdater
{
  IProperty<bool> IgnoreTargetFrameworksWhenMatchingModules { get; }

  Task<bool> AddDataFromAssembliesAsync(IProgressId progressId, string[] assemblyPaths, string[] excludedAssemblies, string[] excludedAttributes);
}
