// Stands in for the older namespace JetBrains.Platform.RdFramework.Text of the protocol framework, which the generated models still import; the types they use live under JetBrains.Rd.
namespace JetBrains.Platform.RdFramework.Text
{
  internal static class NamespaceAnchor
  {
  }
}
