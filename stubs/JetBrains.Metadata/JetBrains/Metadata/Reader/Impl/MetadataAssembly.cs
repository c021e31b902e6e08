// Stand-in for the host metadata reader's assembly; System.Reflection.Metadata reads the types.
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;

namespace JetBrains.Metadata.Reader.Impl
{
  public class MetadataAssembly : IMetadataAssembly, IMetadataAssemblyInternals
  {
    public MetadataAssembly(IMetadataAccess metadataAccess, IAssemblyLocation location)
    {
      MetadataAccess = metadataAccess;
      Location = location;
    }

    public IMetadataAccess MetadataAccess { get; }
    public IAssemblyLocation Location { get; }
    public IMetadataAssemblyInternals Internals => this;

    public IImageBodyReader CreateImageBodyReader() => new ImageBodyReader(this, Location.OpenForReading());

    /// <summary>The types of the assembly's own attributes.</summary>
    public IClrTypeName[] CustomAttributesTypeNames => AttributeTypeNames(MetadataAccess.Reader.GetAssemblyDefinition().GetCustomAttributes()).Select(n => (IClrTypeName) new ClassType(n)).ToArray();

    /// <summary>The full names of the attributes' types.</summary>
    internal System.Collections.Generic.IEnumerable<string> AttributeTypeNames(CustomAttributeHandleCollection attributes)
    {
      var reader = MetadataAccess.Reader;
      foreach (var handle in attributes)
      {
        var ctor = reader.GetCustomAttribute(handle).Constructor;
        if (ctor.Kind == HandleKind.MemberReference && reader.GetMemberReference((MemberReferenceHandle) ctor).Parent is { Kind: HandleKind.TypeReference } parent)
          yield return FullName(reader, (TypeReferenceHandle) parent);
        else if (ctor.Kind == HandleKind.MethodDefinition)
          yield return FullName(reader, reader.GetMethodDefinition((MethodDefinitionHandle) ctor).GetDeclaringType());
      }
    }

    /// <summary>Every type the assembly defines.</summary>
    public IMetadataTypeInfo[] GetTypes() =>
      MetadataAccess.Reader.TypeDefinitions.Select(t => GetTypeInfoFromToken((uint) MetadataTokens.GetToken(t))).ToArray();

    public IMetadataType GetTypeFromQualifiedName(string qualifiedName) => GetTypeFromQualifiedName(qualifiedName, false);

    public IMetadataTypeInfo GetTypeInfoFromQualifiedName(string qualifiedName) => TryGetTypeInfo(qualifiedName) ?? new UnresolvedTypeInfo(qualifiedName, this);

    public IMetadataType GetTypeFromQualifiedName(string qualifiedName, bool searchReferences)
    {
      var reader = MetadataAccess.Reader;
      if (TryGetTypeInfo(qualifiedName) is ClassType definition)
        return definition;
      if (searchReferences)
        foreach (var handle in reader.TypeReferences)
          if (FullName(reader, handle) == qualifiedName)
            return new ClassType(qualifiedName);
      return NullType.Instance;
    }

    /// <summary>Only type references resolve directly; definitions go through their type info.</summary>
    public IMetadataType GetTypeFromToken(MetadataToken token)
    {
      if (!token.IsTypeRef) return null;
      var reader = MetadataAccess.Reader;
      var handle = MetadataTokens.TypeReferenceHandle((int) (token.Value & 0x00FFFFFF));
      return handle.IsNil || MetadataTokens.GetRowNumber(handle) > reader.GetTableRowCount(TableIndex.TypeRef)
        ? null
        : new ClassType(FullName(reader, handle));
    }

    public IMetadataTypeInfo GetTypeInfoFromToken(MetadataToken token)
    {
      var reader = MetadataAccess.Reader;
      var name = token.IsTypeDef
        ? FullName(reader, MetadataTokens.TypeDefinitionHandle((int) (token.Value & 0x00FFFFFF)))
        : FullName(reader, MetadataTokens.TypeReferenceHandle((int) (token.Value & 0x00FFFFFF)));
      return new ClassType(name, this, token);
    }

    public API.MethodSpecification GetMethodFromToken(MetadataToken token)
    {
      if (token.Table != 0x06 || token.IsNil)
        return null;
      var definition = MetadataAccess.Reader.GetMethodDefinition(MetadataTokens.MethodDefinitionHandle((int) (token.Value & 0x00FFFFFF)));
      var owner = GetTypeInfoFromToken((uint) MetadataTokens.GetToken(definition.GetDeclaringType()));
      var method = owner.GetMethods().FirstOrDefault(m => m.Token.Value == token.Value);
      return method == null ? null : new API.MethodSpecification(method, (IMetadataClassType) owner.ToClassType());
    }

    /// <summary>The loader that read this assembly, among whose assemblies references are found; none for one read alone.</summary>
    internal MetadataLoader Loader { get; init; }

    /// <summary>
    /// A definition as above; an instantiation as the method it instantiates; a reference as the definition of the same
    /// name and signature in this assembly or in one the loader has read (following type forwarders); null when that
    /// assembly is not read. This stand-in compares signatures by their types' names, so it needs nothing of the context.
    /// </summary>
    public API.MethodSpecification GetMethodFromToken(MetadataToken token, API.TypeDecodeContext decodeContext)
    {
      var reader = MetadataAccess.Reader;
      var row = (int) (token.Value & 0x00FFFFFF);
      if (token.IsNil || token.Table is not (0x2B or 0x0A))
        return GetMethodFromToken(token);
      if (token.Table == 0x2B)
        return GetMethodFromToken((uint) MetadataTokens.GetToken(reader.GetMethodSpecification(MetadataTokens.MethodSpecificationHandle(row)).Method), decodeContext);
      var reference = reader.GetMemberReference(MetadataTokens.MemberReferenceHandle(row));
      var parent = reference.Parent;
      if (parent.Kind == HandleKind.TypeSpecification)
      {
        // A generic instance: GENERICINST, CLASS or VALUETYPE, then the generic type itself.
        var blob = reader.GetBlobReader(reader.GetTypeSpecification((TypeSpecificationHandle) parent).Signature);
        if (blob.ReadSignatureTypeCode() != SignatureTypeCode.GenericTypeInstance)
          return null;
        blob.ReadSignatureTypeCode();
        parent = blob.ReadTypeHandle();
      }
      var (owner, type) = parent.Kind switch
      {
        HandleKind.TypeDefinition => (this, (TypeDefinitionHandle) parent),
        HandleKind.TypeReference => ResolveReference((TypeReferenceHandle) parent),
        _ => default
      };
      if (owner == null)
        return null;
      var signature = Signature(reference.DecodeMethodSignature(new SignatureTypes(this), null));
      var ownerReader = owner.MetadataAccess.Reader;
      foreach (var handle in ownerReader.GetTypeDefinition(type).GetMethods())
      {
        var definition = ownerReader.GetMethodDefinition(handle);
        if (ownerReader.StringComparer.Equals(definition.Name, reader.GetString(reference.Name)) &&
            Signature(definition.DecodeSignature(new SignatureTypes(owner), null)) == signature)
          return owner.GetMethodFromToken((uint) MetadataTokens.GetToken(handle));
      }
      return null;
    }

    /// <summary>A signature as text: its generic arity, return and parameter types by name.</summary>
    private static string Signature(MethodSignature<IMetadataType> signature) =>
      signature.GenericParameterCount + " " + signature.ReturnType?.FullName + "(" + string.Join(",", signature.ParameterTypes.Select(t => t?.FullName)) + ")";

    /// <summary>The definition a type reference names, in the assembly it names among the loader's.</summary>
    private (MetadataAssembly, TypeDefinitionHandle) ResolveReference(TypeReferenceHandle handle)
    {
      var reader = MetadataAccess.Reader;
      var scope = reader.GetTypeReference(handle).ResolutionScope;
      while (scope.Kind == HandleKind.TypeReference)
        scope = reader.GetTypeReference((TypeReferenceHandle) scope).ResolutionScope;
      if (scope.Kind != HandleKind.AssemblyReference)
        return default;
      return Loader?.FindLoaded(reader.GetString(reader.GetAssemblyReference((AssemblyReferenceHandle) scope).Name))?.FindType(FullName(reader, handle)) ?? default;
    }

    /// <summary>The definition of the type of this name, here or where this assembly forwards it.</summary>
    private (MetadataAssembly, TypeDefinitionHandle) FindType(string fullName)
    {
      var definition = FindDefinition(fullName);
      if (!definition.IsNil)
        return (this, definition);
      var reader = MetadataAccess.Reader;
      foreach (var exported in reader.ExportedTypes.Select(reader.GetExportedType))
      {
        if (exported.IsForwarder && exported.Implementation.Kind == HandleKind.AssemblyReference &&
            Qualified(reader.GetString(exported.Namespace), reader.GetString(exported.Name)) == fullName)
          return Loader?.FindLoaded(reader.GetString(reader.GetAssemblyReference((AssemblyReferenceHandle) exported.Implementation).Name))?.FindType(fullName) ?? default;
      }
      return default;
    }

    /// <summary>The definition of the type of this name in this assembly; null when it defines none.</summary>
    public IMetadataTypeInfo TryGetTypeInfo(string fullName)
    {
      var definition = FindDefinition(fullName);
      return definition.IsNil ? null : GetTypeInfoFromToken((uint) MetadataTokens.GetToken(definition));
    }

    /// <summary>The type this assembly defines under the name; nil when it defines none.</summary>
    private TypeDefinitionHandle FindDefinition(string fullName) =>
      MetadataAccess.Reader.TypeDefinitions.FirstOrDefault(handle => FullName(MetadataAccess.Reader, handle) == fullName);

    private static string Qualified(string ns, string name) => ns.Length == 0 ? name : ns + "." + name;

    private static string FullName(MetadataReader reader, TypeDefinitionHandle handle)
    {
      var type = reader.GetTypeDefinition(handle);
      var name = reader.GetString(type.Name);
      var declaring = type.GetDeclaringType();
      if (!declaring.IsNil) return FullName(reader, declaring) + "+" + name;
      return Qualified(reader.GetString(type.Namespace), name);
    }

    private static string FullName(MetadataReader reader, TypeReferenceHandle handle)
    {
      var type = reader.GetTypeReference(handle);
      var name = reader.GetString(type.Name);
      if (type.ResolutionScope.Kind == HandleKind.TypeReference)
        return FullName(reader, (TypeReferenceHandle) type.ResolutionScope) + "+" + name;
      return Qualified(reader.GetString(type.Namespace), name);
    }

    public System.Reflection.AssemblyName AssemblyName => MetadataAccess.Reader.GetAssemblyDefinition().GetAssemblyName();
    public System.Guid Id { get; } = System.Guid.NewGuid();
    public System.Guid Mvid => MetadataAccess.Reader.GetGuid(MetadataAccess.Reader.GetModuleDefinition().Mvid);

    /// <summary>A type by name; one read from a definition token also gives its attributes, base, interfaces, declaring type and generic parameters.</summary>
    internal sealed class ClassType : IMetadataClassType, IMetadataTypeInfo, IClrTypeName
    {
      public ClassType(string fullName, MetadataAssembly assembly = null, MetadataToken token = default)
      {
        FullName = fullName;
        Owner = assembly;
        Token = token;
      }

      public string FullName { get; }
      public string FullyQualifiedName => FullName;
      public string ShortName => Name;
      public IMetadataType ToClassType() => this;
      public IMetadataTypeInfo Type => this;
      public IMetadataType[] Arguments => System.Array.Empty<IMetadataType>();
      public MetadataToken Token { get; }
      private MetadataAssembly Owner { get; }
      public IMetadataAssembly Assembly => Owner;
      public string Name => FullName.Substring(System.Math.Max(FullName.LastIndexOf('.'), FullName.LastIndexOf('+')) + 1);

      private TypeDefinition? Definition => Token.IsTypeDef && Assembly != null
        ? Assembly.MetadataAccess.Reader.GetTypeDefinition(MetadataTokens.TypeDefinitionHandle((int) (Token.Value & 0x00FFFFFF)))
        : null;

      public JetBrains.Metadata.Utils.AssemblyNameInfo DeclaringAssemblyName => JetBrains.Metadata.Utils.AssemblyNameInfo.TryParse(Owner?.AssemblyName.FullName);

      public System.Reflection.TypeAttributes Attributes => Definition?.Attributes ?? 0;

      public IMetadataClassType Base => Definition is { BaseType.IsNil: false } definition ? Resolve(definition.BaseType) : null;

      public IMetadataClassType[] Interfaces => Definition is { } definition
        ? definition.GetInterfaceImplementations().Select(i => Resolve(Assembly.MetadataAccess.Reader.GetInterfaceImplementation(i).Interface)).Where(t => t != null).ToArray()
        : System.Array.Empty<IMetadataClassType>();

      public IMetadataTypeParameter[] TypeParameters => Definition is { } definition
        ? definition.GetGenericParameters().Select((p, i) => (IMetadataTypeParameter) new TypeParameter(Assembly.MetadataAccess.Reader.GetString(Assembly.MetadataAccess.Reader.GetGenericParameter(p).Name), i, TypeParameterKind.TYPE, Token.Value)).ToArray()
        : System.Array.Empty<IMetadataTypeParameter>();

      public IMetadataTypeInfo DeclaringType => Definition is { } definition && !definition.GetDeclaringType().IsNil
        ? Owner.GetTypeInfoFromToken((uint) MetadataTokens.GetToken(definition.GetDeclaringType()))
        : null;

      public IMetadataMethod[] GetMethods() => Definition is { } definition
        ? definition.GetMethods().Select(m => (IMetadataMethod) new MetadataMethod(Owner, m, this)).ToArray()
        : System.Array.Empty<IMetadataMethod>();

      public IMetadataTypeInfo[] GetNestedTypes() => Definition is { } definition
        ? definition.GetNestedTypes().Select(t => Owner.GetTypeInfoFromToken((uint) MetadataTokens.GetToken(t))).ToArray()
        : System.Array.Empty<IMetadataTypeInfo>();

      public IMetadataField[] GetFields() => Definition is { } definition
        ? definition.GetFields().Select(f => (IMetadataField) new MetadataField(Owner, f, this)).ToArray()
        : System.Array.Empty<IMetadataField>();

      public IMetadataProperty[] GetProperties()
      {
        if (Definition is not { } definition) return System.Array.Empty<IMetadataProperty>();
        var methods = GetMethods();
        return definition.GetProperties().Select(p => (IMetadataProperty) new MetadataProperty(Owner, p, this, methods)).ToArray();
      }

      // The stand-in reads no event or attribute tables: a type shows none of them.
      public IMetadataEvent[] GetEvents() => System.Array.Empty<IMetadataEvent>();
      public IMetadataCustomAttribute[] CustomAttributes => System.Array.Empty<IMetadataCustomAttribute>();
      public bool HasCustomAttribute(string attributeFullName) => false;

      /// <summary>A definition or reference handle as a class type; a generic instantiation gives null.</summary>
      private IMetadataClassType Resolve(EntityHandle handle) =>
        handle.Kind is HandleKind.TypeDefinition or HandleKind.TypeReference ? (IMetadataClassType) Owner.GetTypeInfoFromToken((uint) MetadataTokens.GetToken(handle)) : null;
    }

    /// <summary>Equal when it is the same parameter of the same type.</summary>
    internal sealed record TypeParameter(string FullName, int Index, TypeParameterKind Kind, uint OwnerToken) : IMetadataTypeParameter;
  }
}
