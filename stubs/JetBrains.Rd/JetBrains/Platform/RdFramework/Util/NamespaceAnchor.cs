// Stands in for the older namespace JetBrains.Platform.RdFramework.Util of the protocol framework, which the generated models still import; the types they use live under JetBrains.Rd.
namespace JetBrains.Platform.RdFramework.Util
{
  internal static class NamespaceAnchor
  {
  }
}
