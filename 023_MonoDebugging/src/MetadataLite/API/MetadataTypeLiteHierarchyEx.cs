using System.Collections.Generic;

namespace Mono.Debugging.MetadataLite.API
{
  public static class MetadataTypeLiteHierarchyEx
  {
    /// <summary>The type's own methods first, then those of each base type up to System.Object.</summary>
    public static IEnumerable<IMetadataMethodLite> GetMethodsThroughHierarchy(this IMetadataTypeLite type)
    {
      for (var current = type; current != null; current = current.BaseType)
        foreach (var method in current.GetMethods())
          yield return method;
    }

    /// <summary>
    /// Mono's class libraries name nested proxy types with '/' between the outer and the nested type,
    /// where the CLR's names use '+'.
    /// </summary>
    public static string FixMonoProxyName(this string proxyTypeName) => proxyTypeName?.Replace('/', '+');
  }
}
