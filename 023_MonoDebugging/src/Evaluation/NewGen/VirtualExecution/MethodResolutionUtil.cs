using System.Linq;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// Finds the method a virtual call runs for the receiver's runtime type.
  /// </summary>
  public static class MethodResolutionUtil
  {
    /// <summary>
    /// Walks from the runtime type to its bases and takes the first method that implements the
    /// called one explicitly, or overrides it by name and parameter count; the called method stays
    /// when none does.
    /// </summary>
    public static MethodInstantiation LookupVirtualMethod(MethodInstantiation methodInstantiation, IMetadataType realThisType)
    {
      var called = methodInstantiation.MethodSpecification.Method;
      for (var type = realThisType as IMetadataClassType; type?.Type != null; type = type.Type.Base)
      {
        var methods = type.Type.GetMethods();
        var match = methods.FirstOrDefault(method => method.ImplementedMethods?.Any(implemented => implemented.Method == called) == true)
                    ?? methods.FirstOrDefault(method => method.Name == called.Name && method.IsVirtual && !method.IsStatic &&
                                                        method.Parameters.Length == called.Parameters.Length);
        if (match != null)
          return new MethodInstantiation(new MethodSpecification(match, type), methodInstantiation.GenericArguments);
      }
      return methodInstantiation;
    }
  }
}
