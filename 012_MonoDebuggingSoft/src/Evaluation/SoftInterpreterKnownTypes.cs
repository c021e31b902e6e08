using System;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;

namespace Mono.Debugging.Soft.Evaluation
{
  /// <summary>The interpreter's known types, from the metadata of the runtime's core library.</summary>
  public class SoftInterpreterKnownTypes : IInterpreterKnownTypes
  {
    private readonly MetadataLoader myLoader;
    private readonly IMetadataAssembly myCorlib;

    public SoftInterpreterKnownTypes(MetadataLoader loader, IMetadataAssembly corlib)
    {
      myLoader = loader;
      myCorlib = corlib;
    }

    public IMetadataType GetKnownType(ElementType elementType) =>
      MetadataTypeFactory.CreateClassType(myLoader.GetWellKnownType(elementType), Array.Empty<IMetadataType>());

    public IMetadataType GetKnownType(string fullName) => myCorlib.GetTypeFromQualifiedName(fullName);
  }
}
