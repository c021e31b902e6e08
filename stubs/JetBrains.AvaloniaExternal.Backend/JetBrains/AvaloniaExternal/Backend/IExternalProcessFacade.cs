// Stands in for the out-of-process UI framework's view of a UI process's owner: it makes the protocol model and follows the process.
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Backend;

public interface IExternalProcessFacade<TModel>
{
  IDataController<RemoteApplicationState> AppState { get; }

  TModel CreateModel(Lifetime processLifetime, ProtocolBinder protocolBinder);

  /// <summary>Called once the model is bound to the protocol, before the process connects.</summary>
  void OnModelCreated(Lifetime processLifetime, TModel model);

  /// <summary>Called once the process has connected.</summary>
  void OnInitialized(Lifetime lifetime);
}
