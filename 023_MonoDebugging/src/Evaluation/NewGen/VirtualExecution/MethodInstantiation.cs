using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// A method as a call names it, with the generic arguments of the method itself.
  /// </summary>
  public class MethodInstantiation
  {
    public MethodInstantiation(MethodSpecification methodSpecification, IMetadataType[] genericArguments = null)
    {
      MethodSpecification = methodSpecification;
      GenericArguments = genericArguments ?? System.Array.Empty<IMetadataType>();
    }

    public MethodSpecification MethodSpecification { get; }

    public IMetadataType[] GenericArguments { get; }
  }
}
