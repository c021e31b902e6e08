using System.Linq;

namespace Mono.Debugging.MetadataLite.API
{
  public static class InterfaceImplementationEx
  {
    /// <summary>
    /// A non-abstract method that can implement the interface method: the same name (or the explicit
    /// "Interface.Name") and the same number of parameters.
    /// </summary>
    public static bool CanBeNonAbstractImplementationOfInterfaceMethod(this IMetadataMethodLite method, IMetadataMethodLite interfaceMethod, out bool isExplicit)
    {
      isExplicit = method.Name.EndsWith("." + interfaceMethod.Name);
      return !method.IsAbstract && (isExplicit || method.Name == interfaceMethod.Name) &&
             method.Parameters.Length == interfaceMethod.Parameters.Length;
    }

    /// <summary>The type's method (its own or inherited) implementing the interface method; explicit ones first.</summary>
    public static IMetadataMethodLite FindImplementingInterfaceMethod(this IMetadataTypeLite type, IMetadataMethodLite interfaceMethod)
    {
      for (var current = type; current != null; current = current.BaseType)
      {
        var candidates = current.GetMethods().Where(method => method.CanBeNonAbstractImplementationOfInterfaceMethod(interfaceMethod, out _)).ToList();
        var found = candidates.FirstOrDefault(method => method.Name != interfaceMethod.Name) ?? candidates.FirstOrDefault();
        if (found != null)
          return found;
      }
      return null;
    }
  }
}
