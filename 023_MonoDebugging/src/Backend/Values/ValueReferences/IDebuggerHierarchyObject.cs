/*
 * Exposes an optional parent, so debugger objects can form a hierarchy.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IDebuggerHierarchyObject {
    [CanBeNull]
    IDebuggerHierarchyObject Parent { get; }
  }
}
