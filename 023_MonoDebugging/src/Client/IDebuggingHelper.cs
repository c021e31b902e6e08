using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Engine services that work on the debuggee's own objects: its type objects and loaded assemblies.
  /// </summary>
  public interface IDebuggingHelper<TValue> where TValue : class
  {
    /// <summary>The debuggee's type object (System.Type) of the metadata type.</summary>
    TValue GetTypeObject(IStackFrame frame, IMetadataType type);

    /// <summary>The type object of the one-dimensional array of the given element type object.</summary>
    TValue MakeArrayType(IStackFrame frame, TValue elementType);

    /// <summary>Loads the assembly image, with its symbols when given, into the debuggee; returns its Assembly object.</summary>
    TValue LoadAssembly(IStackFrame frame, byte[] assembly, byte[] symbols);

    /// <summary>Loads the Linq library assembly into the frame's domain.</summary>
    void LoadLinq(IStackFrame frame);

    /// <summary>Forgets what the helper holds for an application domain that has exited.</summary>
    void RemoveAppDomain(ulong appDomainId);
  }
}
