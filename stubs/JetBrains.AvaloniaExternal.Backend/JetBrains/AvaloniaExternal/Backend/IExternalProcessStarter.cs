// Stands in for the out-of-process UI framework's starter of one UI process.
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Backend;

public interface IExternalProcessStarter
{
  /// <summary>Starts the process connected to the frontend's servers; it is stopped when the lifetime ends.</summary>
  void Start(Lifetime processLifetime, ExternalProcessFrontendPorts frontendPorts);
}
