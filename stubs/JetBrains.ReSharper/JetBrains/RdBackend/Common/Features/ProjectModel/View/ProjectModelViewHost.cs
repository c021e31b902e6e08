// Stands in for the IDE's project model view: gives each project model item the id the frontend knows it by.
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class ProjectModelViewHost
{
  private readonly ConcurrentDictionary<object, int> myIds = new ConcurrentDictionary<object, int>();
  private int myLastId;

  public int GetIdByItem(object item) => myIds.GetOrAdd(item, _ => Interlocked.Increment(ref myLastId));
}
