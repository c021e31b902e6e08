using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>
  /// The types of the debuggee, looked up by name in its application domains.
  /// </summary>
  public interface ITypeUniverse
  {
    /// <summary>The type named by an assembly-qualified (or plain full) name, as the frame's domain sees it; null when there is none.</summary>
    IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, string assemblyQualifiedName);

    /// <summary>The same lookup for a name already parsed into a type reference.</summary>
    IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, JetBrains.Metadata.Reader.API.IMetadataType parsedTypeName);

    /// <summary>The type of the full name in the application domain; throws when the domain has none.</summary>
    IReifiedType GetReifiedTypeStrict(ulong appDomainId, string fullName);
  }
}
