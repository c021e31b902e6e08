// Stand-in for the host metadata reader's type definition, which gives the type that refers to it.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataTypeInfo : IMetadataEntity
  {
    string Name { get; }
    System.Reflection.TypeAttributes Attributes { get; }
    IMetadataClassType Base { get; }
    IMetadataClassType[] Interfaces { get; }
    IMetadataTypeParameter[] TypeParameters { get; }
    IMetadataTypeInfo DeclaringType { get; }
    JetBrains.Metadata.Utils.AssemblyNameInfo DeclaringAssemblyName { get; }
    IMetadataField[] GetFields();
    IMetadataMethod[] GetMethods();
    IMetadataProperty[] GetProperties();
    IMetadataEvent[] GetEvents();
    IMetadataTypeInfo[] GetNestedTypes();
    string FullName { get; }
    string FullyQualifiedName { get; }
    IMetadataType ToClassType();
#if NETCOREAPP
    string AssemblyQualifiedName => DeclaringAssemblyName == null ? FullName : FullName + ", " + DeclaringAssemblyName.FullName;
    bool IsSealed => (Attributes & System.Reflection.TypeAttributes.Sealed) != 0;
    bool IsAbstract => (Attributes & System.Reflection.TypeAttributes.Abstract) != 0;
    /// <summary>The namespace of the outermost declaring type.</summary>
    string NamespaceName => DeclaringType?.NamespaceName ?? (FullName.LastIndexOf('.') is var dot and >= 0 ? FullName.Substring(0, dot) : "");
#endif
  }
}
