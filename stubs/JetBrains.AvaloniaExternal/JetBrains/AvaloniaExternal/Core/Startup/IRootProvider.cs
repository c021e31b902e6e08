// Stands in for the UI host core's root provider: hands in the application models, and the serializers for their protocols, instead of new ones.
using JetBrains.Rd;

namespace JetBrains.AvaloniaExternal.Core.Startup
{
  public interface IRootProvider<out TBackendAppModel, out TRiderAppModel>
  {
    ISerializers BackendSerializers { get; }

    TBackendAppModel BackendRoot { get; }

    TRiderAppModel FrontendRoot { get; }

    ISerializers FrontendSerializers { get; }
  }
}
