// The namespace JetBrains.DPA.Protocol.Backend.ControllerScope.Cpp, which the process listener imports; none of its types are called.
namespace JetBrains.DPA.Protocol.Backend.ControllerScope.Cpp
{
  internal static class NamespaceAnchor
  {
  }
}
