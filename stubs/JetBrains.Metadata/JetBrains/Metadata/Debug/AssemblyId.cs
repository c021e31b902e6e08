// Stand-in for the host's identity of the assembly a module's debug data belongs to.
using System;

namespace JetBrains.Metadata.Debug
{
  public sealed record AssemblyId(Guid Mvid);
}
