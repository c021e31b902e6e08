// Stands in for the Roslyn worker's model: how connecting to a process's hot reload agent went.
namespace JetBrains.Roslyn.Common.Models;

public enum HotReloadAgentConnectionState
{
  Success,
  Failed
}
