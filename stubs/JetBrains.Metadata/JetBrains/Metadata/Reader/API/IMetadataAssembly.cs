// Stand-in for the host metadata reader's assembly: its metadata access, location and type lookups.
using JetBrains.Metadata.Access;

namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataAssembly
  {
    IMetadataAccess MetadataAccess { get; }
    IAssemblyLocation Location { get; }
    IMetadataAssemblyInternals Internals { get; }
    IImageBodyReader CreateImageBodyReader();
    IClrTypeName[] CustomAttributesTypeNames { get; }
    System.Reflection.AssemblyName AssemblyName { get; }
    System.Guid Mvid { get; }
    /// <summary>Tells this load of the assembly apart from other loads of the same file.</summary>
    System.Guid Id { get; }
    IMetadataTypeInfo[] GetTypes();
    IMetadataTypeInfo GetTypeInfoFromToken(JetBrains.Metadata.Access.MetadataToken token);
    /// <summary>The type this assembly defines under the name; a type that stands for none when it defines none.</summary>
    IMetadataType GetTypeFromQualifiedName(string qualifiedName);
    /// <summary>The definition of the type of this full name; an UnresolvedTypeInfo when the assembly defines none.</summary>
    IMetadataTypeInfo GetTypeInfoFromQualifiedName(string qualifiedName);
    /// <summary>As above; with <paramref name="searchReferences"/> a type it only refers to is found too.</summary>
    IMetadataType GetTypeFromQualifiedName(string qualifiedName, bool searchReferences);
  }
}
