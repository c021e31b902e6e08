// Stands in for the out-of-process UI framework's hook that sets the environment a UI process starts with.
using System.Collections.Generic;

namespace JetBrains.AvaloniaExternal.Backend;

public interface IExternalProcessEnvironmentMutator
{
  void Mutate(IDictionary<string, string?> environment);
}
