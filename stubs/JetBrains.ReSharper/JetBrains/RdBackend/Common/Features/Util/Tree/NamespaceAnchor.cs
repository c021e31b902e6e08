// Stands in for the IDE's tree helpers namespace, which the solution explorer code imports; the helpers it uses live on ProjectModelViewHost.
namespace JetBrains.RdBackend.Common.Features.Util.Tree
{
  internal static class NamespaceAnchor
  {
  }
}
