// Stands in for the IDE's tracker of the memory its helper processes use: keeps the providers registered for as long as their lifetimes.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.Rider.Backend.Features.Diagnostics;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RiderMemoryUsageTracker
{
  private readonly List<IRiderProcessMemoryUsageProvider> myProviders = new();

  public void RegisterProcess(Lifetime lifetime, IRiderProcessMemoryUsageProvider provider)
  {
    lock (myProviders) myProviders.Add(provider);
    lifetime.OnTermination(() => { lock (myProviders) myProviders.Remove(provider); });
  }

  /// <summary>What the IDE shows: the memory of each registered process, where it answers.</summary>
  public async Task<IReadOnlyList<(RiderProcess Process, RiderProcessMemoryUsageInfo? Info)>> GetMemoryUsageAsync(Lifetime lifetime)
  {
    List<IRiderProcessMemoryUsageProvider> providers;
    lock (myProviders) providers = myProviders.ToList();
    var result = new List<(RiderProcess, RiderProcessMemoryUsageInfo?)>();
    foreach (var provider in providers) result.Add((provider.ProcessKind, await provider.GetMemoryUsageInfoAsync(lifetime)));
    return result;
  }

  public interface IRiderProcessMemoryUsageProvider
  {
    RiderProcess ProcessKind { get; }

    ValueTask<RiderProcessMemoryUsageInfo?> GetMemoryUsageInfoAsync(Lifetime lifetime);
  }

  public enum RiderProcess
  {
    RoslynWorkerProcess
  }

  public sealed record RiderProcessMemoryUsageInfo(long WorkingSet, long ManagedMemory, long PeakWorkingSet);
}
