/*
 * Looks up the types the interpreter needs. Primitive types come by element type from the loader's
 * well-known types; other types come by full name from the core library assembly.
 */
using System;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>The interpreter's known types, from the metadata of the runtime's core library.</summary>
  public class MetadataInterpreterKnownTypes : IInterpreterKnownTypes
  {
    private readonly MetadataLoader myLoader;
    private readonly IMetadataAssembly myCorlib;

    public MetadataInterpreterKnownTypes(MetadataLoader loader, IMetadataAssembly corlib)
    {
      myLoader = loader;
      myCorlib = corlib;
    }

    /// <summary>
    /// Wraps the loader's definition in a class type with no generic arguments.
    /// </summary>
    public IMetadataType GetKnownType(ElementType elementType) =>
      MetadataTypeFactory.CreateClassType(myLoader.GetWellKnownType(elementType), Array.Empty<IMetadataType>());

    public IMetadataType GetKnownType(string fullName) => myCorlib.GetTypeFromQualifiedName(fullName);
  }
}
