using JetBrains.Annotations;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation
{
  /// <summary>
  /// A module of the debuggee as Roslyn references it when compiling in a frame, with the identity
  /// of its assembly when known.
  /// </summary>
  public class MetadataReferenceForRoslyn
  {
    public MetadataReferenceForRoslyn([CanBeNull] PortableExecutableReference reference, [CanBeNull] AssemblyIdentity identity)
    {
      Reference = reference;
      Identity = identity;
    }

    [CanBeNull] public PortableExecutableReference Reference { get; }

    [CanBeNull] public AssemblyIdentity Identity { get; }
  }
}
