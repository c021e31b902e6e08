// Stands in for the Roslyn worker's hot reload protocol model: the manager the IDE sets; the worker says when it is ready.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>Set by the IDE on the worker model.</summary>
public class RdHotReloadManagerModel : RdReflectionBindableBase
{
  private RdHotReloadManagerModel() : base(true)
  {
  }

  public RdHotReloadManagerModel(bool encDiagnosticsEnabled) : base(true)
  {
    EncDiagnosticsEnabled = encDiagnosticsEnabled;
  }

  public bool EncDiagnosticsEnabled { get; }

  public RdSignal<Unit> Ready { get; }

  public RdCall<Unit, RdHotReloadSessionModel> StartHotReloadSession { get; }
}
