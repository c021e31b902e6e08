// Stands in for the IDE's code model services of a solution.
using JetBrains.ReSharper.Psi.Files;

namespace JetBrains.ReSharper.Psi;

public interface IPsiServices
{
  IPsiFiles Files { get; }
}
