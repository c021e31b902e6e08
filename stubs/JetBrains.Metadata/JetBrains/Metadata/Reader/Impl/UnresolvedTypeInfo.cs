// Stand-in for the host metadata reader's type definition that an assembly does not hold: a name with nothing behind it.
using System;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public sealed class UnresolvedTypeInfo : IMetadataTypeInfo
  {
    public UnresolvedTypeInfo(string fullName, IMetadataAssembly assembly)
    {
      FullName = fullName;
      Assembly = assembly;
    }

    public string FullName { get; }
    public IMetadataAssembly Assembly { get; }
    public string FullyQualifiedName => FullName;
    public string Name => FullName.Substring(FullName.LastIndexOfAny(new[] { '.', '+' }) + 1);
    public MetadataToken Token => default;
    public System.Reflection.TypeAttributes Attributes => 0;
    public IMetadataClassType Base => null;
    public IMetadataClassType[] Interfaces => Array.Empty<IMetadataClassType>();
    public IMetadataTypeParameter[] TypeParameters => Array.Empty<IMetadataTypeParameter>();
    public IMetadataTypeInfo DeclaringType => null;
    public JetBrains.Metadata.Utils.AssemblyNameInfo DeclaringAssemblyName => null;
    public IMetadataCustomAttribute[] CustomAttributes => Array.Empty<IMetadataCustomAttribute>();
    public bool HasCustomAttribute(string attributeFullName) => false;
    public IMetadataField[] GetFields() => Array.Empty<IMetadataField>();
    public IMetadataMethod[] GetMethods() => Array.Empty<IMetadataMethod>();
    public IMetadataProperty[] GetProperties() => Array.Empty<IMetadataProperty>();
    public IMetadataEvent[] GetEvents() => Array.Empty<IMetadataEvent>();
    public IMetadataTypeInfo[] GetNestedTypes() => Array.Empty<IMetadataTypeInfo>();
    public IMetadataType ToClassType() => MetadataTypeFactory.CreateClassType(this, null);
  }
}
