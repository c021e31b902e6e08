using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The metadata types the interpreter gives the values it makes: primitives by element type,
  /// others (exceptions it raises) by full name.
  /// </summary>
  public interface IInterpreterKnownTypes
  {
    IMetadataType GetKnownType(ElementType elementType);

    IMetadataType GetKnownType(string fullName);
  }
}
