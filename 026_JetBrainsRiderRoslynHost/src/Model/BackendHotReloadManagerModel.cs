using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>The frontend's hot reload session, set by the frontend on the Roslyn frontend model.</summary>
public class BackendHotReloadManagerModel : RdReflectionBindableBase
{
  private BackendHotReloadManagerModel() : base(true)
  {
  }

  public BackendHotReloadManagerModel(bool encDiagnosticsEnabled) : base(true)
  {
    EncDiagnosticsEnabled = encDiagnosticsEnabled;
  }

  public bool EncDiagnosticsEnabled { get; }

  public RdProperty<Status> Status { get; }

  public RdCall<Unit, BackendHotReloadSessionModel?> StartHotReloadSession { get; }
}
