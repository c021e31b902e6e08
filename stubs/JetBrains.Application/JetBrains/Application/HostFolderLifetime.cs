// Stands in for the host platform's kinds of per-user host folders, by how long what they hold is kept.
namespace JetBrains.Application;

public enum HostFolderLifetime
{
  AppLifetime,
  Temporary,
}
