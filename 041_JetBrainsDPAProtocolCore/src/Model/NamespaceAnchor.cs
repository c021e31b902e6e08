// The namespace JetBrains.DPA.Protocol.Core.Model, which 037's backend process facade imports; its types stand in JetBrains.DPA.Protocol.Core.
namespace JetBrains.DPA.Protocol.Core.Model
{
  internal static class NamespaceAnchor
  {
  }
}
