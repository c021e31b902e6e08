using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.MetadataLite.Evaluation
{
  /// <summary>Resolves a type name, as an expression writes it, at a frame by other means than the engine's metadata.</summary>
  public interface IExternalTypeResolver
  {
    /// <returns>The type's fully qualified name; null when it resolves to no type.</returns>
    [CanBeNull]
    string ResolveTypeName([NotNull] IStackFrame stackFrame, [NotNull] string typeName);
  }
}
