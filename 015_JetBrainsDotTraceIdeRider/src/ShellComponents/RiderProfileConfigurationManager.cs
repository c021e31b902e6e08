/*
 * Keeps each configuration source's last run configuration in memory for the shell's lifetime. The
 * base class calls the two overrides below to store and fetch a configuration, and this subclass
 * keeps them in one dictionary keyed by source. The component may be created on any thread, so
 * every read and write of the dictionary takes a lock on it.
 */
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Profiling;
using JetBrains.Profiler.Configuration;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  /// <summary>
  /// The IDE's run-configuration manager: keeps the last configuration of each source for the IDE's session.
  /// </summary>
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class RiderProfileConfigurationManager : ProfileConfigurationManagerBase
  {
    /// <summary>
    /// One entry per source, and a later set for the same source replaces the earlier one. Nothing
    /// here writes the entries anywhere, so they go when the component goes.
    /// </summary>
    private readonly Dictionary<ConfigurationSource, ProfileConfiguration> myConfigurations = new();

    public RiderProfileConfigurationManager(ILazy<MetroAppUserModelIdHelper> metroAppUserModelIdHelper,
      ILazy<IProfileConfigurationEditor> profileConfigurationEditor, ILazy<ICanStartProfiling> canStartProfiling)
      : base(metroAppUserModelIdHelper, profileConfigurationEditor, canStartProfiling)
    {
    }

    protected override void SetProfileConfiguration(ConfigurationSource source, ProfileConfiguration clearedConfiguration)
    {
      lock (myConfigurations) myConfigurations[source] = clearedConfiguration;
    }

    protected override ProfileConfiguration GetProfileConfiguration(ConfigurationSource source)
    {
      // A stored entry is handed out as a clone, so a caller's edits don't reach it; a source
      // never set gets a freshly built default each time.
      lock (myConfigurations)
        return myConfigurations.TryGetValue(source, out var configuration) ? configuration.Clone() : BuildDefaultConfiguration();
    }
  }
}
