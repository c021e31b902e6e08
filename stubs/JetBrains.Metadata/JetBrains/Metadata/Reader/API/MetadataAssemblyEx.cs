// Stand-in for the host metadata reader's assembly helpers.
using System.Linq;

namespace JetBrains.Metadata.Reader.API
{
  public static class MetadataAssemblyEx
  {
    public static bool HasCustomAttribute(this IMetadataAssembly assembly, string attributeTypeName) =>
      assembly.CustomAttributesTypeNames.Any(n => n.FullName == attributeTypeName);

    /// <summary>The assembly's own attributes of the type; this stand-in doesn't decode their arguments.</summary>
    public static IMetadataCustomAttribute[] GetCustomAttributes(this IMetadataAssembly assembly, string attributeTypeName) =>
      assembly.CustomAttributesTypeNames.Where(n => n.FullName == attributeTypeName).Select(_ => (IMetadataCustomAttribute) new AssemblyAttribute(assembly)).ToArray();

    /// <summary>The assembly itself when it is a core library (it defines System.Object); null else, as this stand-in loads no references.</summary>
    public static IMetadataAssembly GetCorlib(this IMetadataAssembly assembly) =>
      assembly.GetTypeFromQualifiedName("System.Object") is IMetadataClassType { Type.Base: null } ? assembly : null;

    private sealed class AssemblyAttribute : IMetadataCustomAttribute
    {
      public AssemblyAttribute(IMetadataAssembly assembly) => Assembly = assembly;
      public IMetadataAssembly Assembly { get; }
      public IMetadataEntity Entity => null;
      public IMetadataMethod UsedConstructor => null;
      public MetadataAttributeValue[] ConstructorArguments => System.Array.Empty<MetadataAttributeValue>();
      public MetadataCustomAttributeFieldInitialization[] InitializedFields => System.Array.Empty<MetadataCustomAttributeFieldInitialization>();
      public MetadataCustomAttributePropertyInitialization[] InitializedProperties => System.Array.Empty<MetadataCustomAttributePropertyInitialization>();
    }
  }
}
