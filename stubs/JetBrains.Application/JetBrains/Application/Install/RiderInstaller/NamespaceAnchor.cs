// Stands in for a namespace of the host platform's installer that the IDE's build steps import.
namespace JetBrains.Application.Install.RiderInstaller
{
  public static class NamespaceAnchor
  {
  }
}
