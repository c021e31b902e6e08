// Stands in for the IDE's registry of test run hosts.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public sealed class UnitTestHost
{
  private readonly List<IHostProviderDescriptor> myDescriptors = new();
  private readonly List<IHostProvider> myProviders = new();

  public static UnitTestHost Instance { get; } = new();

  public void Register(IHostProvider provider) => myProviders.Add(provider);

  public void Register(IHostProviderDescriptor descriptor) => myDescriptors.Add(descriptor);

  public IHostProvider? GetProvider(string id) => myProviders.LastOrDefault(p => p.ID == id);

  // The hosts' descriptors, the hosts registered as providers included.
  public IEnumerable<IHostProviderDescriptor> GetProviderDescriptors() => myDescriptors.Concat(myProviders).Distinct().ToList();

  public IHostProviderDescriptor? GetProviderDescriptor(string id) => myDescriptors.LastOrDefault(d => d.ID == id);
}
