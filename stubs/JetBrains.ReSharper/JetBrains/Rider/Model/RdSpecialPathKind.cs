// Stands in for the IDE's kinds of special path shown in its diagnostics.

namespace JetBrains.Rider.Model;

public enum RdSpecialPathKind
{
  File,
  Directory
}
