/*
 * Adapts a metadata reader's type reference to the lite type interface the debugger uses. Names,
 * attributes, members, base type and interfaces come from the class type's type info. When the
 * wrapped type is not a class type, that info is null, and those members fall back to empty
 * collections, zero, false or a name cut from FullName. The base type and interfaces pass through
 * Substitute, so the owner's type parameters become this type's arguments. Fields, properties and
 * methods are wrapped together with the owning class type. Equality compares full name, assembly
 * and generic arguments; the hash uses the full name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps a host reader's type reference: a class type (with its generic arguments), an array, a pointer,
  /// a by-ref type or a generic parameter. Two views are equal when their full names and assemblies are.
  /// </summary>
  public class JetMetadataTypeLite : IMetadataTypeLite
  {
    public JetMetadataTypeLite(IMetadataType metadataType)
    {
      MetadataType = metadataType;
    }

    public IMetadataType MetadataType { get; }

    /// <summary>
    /// Null whenever the wrapped type is not a class type, such as an array or a pointer; every
    /// member read through Info then takes its fallback.
    /// </summary>
    private IMetadataClassType ClassType => MetadataType as IMetadataClassType;
    private IMetadataTypeInfo Info => ClassType?.Type;
    /// <summary>
    /// With no Info the attributes are 0, so every flag test below is false. Visibility 0 equals
    /// TypeAttributes.NotPublic, though.
    /// </summary>
    private TypeAttributes Attributes => Info?.Attributes ?? 0;
    private TypeAttributes Visibility => Attributes & TypeAttributes.VisibilityMask;

    public bool HasCustomAttribute(string attributeName) => Info?.HasCustomAttribute(attributeName) == true;
    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes =>
      Info?.CustomAttributes.Select(JetMetadataToLite.ToLite).ToArray() ?? Array.Empty<IMetadataCustomAttributeLite>();

    public string Name => Info?.Name ?? ShortName;
    public bool IsSpecialName => (Attributes & TypeAttributes.SpecialName) != 0;
    public bool IsRTSpecialName => (Attributes & TypeAttributes.RTSpecialName) != 0;
    public IMetadataTypeLite DeclaringType => Info?.DeclaringType?.ToClassType().ToLite();

    /// <summary>
    /// NotPublic (a non-nested type that is not public) counts as private here, along with
    /// NestedPrivate. Because Visibility is 0 without Info, arrays and pointers also report
    /// IsPrivate as true.
    /// </summary>
    public bool IsPrivate => Visibility == TypeAttributes.NestedPrivate || Visibility == TypeAttributes.NotPublic;
    public bool IsPublic => Visibility == TypeAttributes.Public || Visibility == TypeAttributes.NestedPublic;
    public bool IsFamily => Visibility == TypeAttributes.NestedFamily;
    public bool IsFamilyAndAssembly => Visibility == TypeAttributes.NestedFamANDAssem;
    public bool IsFamilyOrAssembly => Visibility == TypeAttributes.NestedFamORAssem;
    public bool IsAssembly => Visibility == TypeAttributes.NestedAssembly;

    /// <summary>
    /// Example: a class C`1 whose base is B`1[T], wrapped as C&lt;int&gt;, reports B&lt;int&gt; as
    /// its base.
    /// </summary>
    public IMetadataTypeLite BaseType => Substitute(Info?.Base).ToLite();
    public IReadOnlyCollection<IMetadataTypeLite> ImplementedInterfaces =>
      Info?.Interfaces.Select(i => Substitute(i).ToLite()).ToArray() ?? Array.Empty<IMetadataTypeLite>();

    public IEnumerable<IMetadataFieldLite> GetFields() => Info?.GetFields().Select(f => f.ToLite(ClassType)) ?? Array.Empty<IMetadataFieldLite>();
    public IEnumerable<IMetadataPropertyLite> GetProperties() => Info?.GetProperties().Select(p => p.ToLite(ClassType)) ?? Array.Empty<IMetadataPropertyLite>();
    public IEnumerable<IMetadataMethodLite> GetMethods() => Info?.GetMethods().Select(m => m.ToLite(ClassType)) ?? Array.Empty<IMetadataMethodLite>();

    /// <summary>Missing arguments of an open type stay null, so the array is as long as the parameter list.</summary>
    public IMetadataTypeLite[] GenericArguments =>
      Enumerable.Range(0, GenericParameterCount).Select(i => i < ClassType.Arguments.Length ? ClassType.Arguments[i].ToLite() : null).ToArray();

    public int GenericParameterCount => Info?.TypeParameters.Length ?? 0;
    /// <summary>
    /// The token is 0 for types without type info.
    /// </summary>
    public int MetadataToken => (int) (Info?.Token.Value ?? 0);
    public string FullName => MetadataType.FullName;

    /// <summary>The name without namespace, declaring types and the generic arity suffix, e.g. List for List`1.</summary>
    public string ShortName
    {
      get
      {
        // Without Info, the name is what follows the last '.' or '+', so "Ns.Outer+Inner`2" gives
        // "Inner`2", and the tick cut below leaves "Inner". With neither character present, Max
        // gives -1, +1 gives 0, and the whole name is kept.
        var name = Info?.Name ?? FullName.Substring(Math.Max(FullName.LastIndexOf('.'), FullName.LastIndexOf('+')) + 1);
        var tick = name.IndexOf('`');
        return tick < 0 ? name : name.Substring(0, tick);
      }
    }

    /// <summary>
    /// Types without an assembly, which includes every non-class type, get their full name alone.
    /// </summary>
    public string AssemblyQualifiedName => Assembly == null ? FullName : FullName + ", " + Assembly.FullName;
    public bool IsEnum => Info?.Base?.FullName == "System.Enum";
    /// <summary>
    /// &amp;&amp; binds tighter than ||: the type is an enum, or it derives directly from
    /// System.ValueType and is not System.Enum itself, which is a reference type.
    /// </summary>
    private bool IsValueType => IsEnum || Info?.Base?.FullName == "System.ValueType" && FullName != "System.Enum";
    /// <summary>
    /// Requires Info, so arrays, pointers and by-refs count as neither classes nor value types
    /// here.
    /// </summary>
    public bool IsClass => Info != null && !IsInterface && !IsValueType;
    public bool IsClassLike => IsClass || IsInterface;
    public bool IsArray => MetadataType is IMetadataArrayType;
    public int ArrayRank => (int) ((MetadataType as IMetadataArrayType)?.Rank ?? 0);
    public bool IsPointer => MetadataType is IMetadataPointerType;
    public bool IsByRef => MetadataType is IMetadataReferenceType;
    public bool IsInterface => (Attributes & TypeAttributes.Interface) != 0;

    public IMetadataTypeLite ElementType => MetadataType switch
    {
      IMetadataArrayType array => array.ElementType.ToLite(),
      IMetadataPointerType pointer => pointer.Type.ToLite(),
      IMetadataReferenceType reference => reference.Type.ToLite(),
      _ => null
    };

    /// <summary>The type of the enum's one instance field, value__.</summary>
    public IMetadataTypeLite EnumUnderlyingType =>
      IsEnum ? Info.GetFields().FirstOrDefault(f => (f.Attributes & FieldAttributes.Static) == 0)?.Type.ToLite() : null;

    /// <summary>
    /// Corlib is recognised by the assembly's simple name; types without an assembly are never
    /// corlib types.
    /// </summary>
    public bool IsCorLibType => Assembly?.Name is "mscorlib" or "System.Private.CoreLib" or "netstandard" or "System.Runtime";

    public ElementType GetMetadataElementType()
    {
      switch (MetadataType)
      {
        // Rank 1 maps to SzArray and any other rank to Array; the shape checks come before the
        // name lookup below.
        case IMetadataArrayType array: return array.Rank == 1 ? JetBrains.Metadata.Reader.API.ElementType.SzArray : JetBrains.Metadata.Reader.API.ElementType.Array;
        case IMetadataPointerType: return JetBrains.Metadata.Reader.API.ElementType.Ptr;
        case IMetadataReferenceType: return JetBrains.Metadata.Reader.API.ElementType.ByRef;
      }
      // A type parameter reaches this line, matches no primitive name and is not a value type, so
      // it is reported as Class.
      return InterpreterMetadataEx.PrimitiveElementType(FullName) ??
        (IsValueType ? JetBrains.Metadata.Reader.API.ElementType.ValueType : JetBrains.Metadata.Reader.API.ElementType.Class);
    }

    public IMetadataAssemblyLite Assembly => Info?.Assembly.ToLite();

    /// <summary>The enum's literal fields in declaration order with their constants.</summary>
    public IReadOnlyList<(string name, ValueType value)> GetEnumElements() =>
      Info?.GetFields().Where(f => (f.Attributes & FieldAttributes.Literal) != 0)
        .Select(f => (f.Name, (ValueType) f.GetLiteralValue())).ToArray() ?? Array.Empty<(string, ValueType)>();

    /// <summary>
    /// Uses this type's info as the definition. Each argument must be a JetMetadataTypeLite,
    /// otherwise the cast throws InvalidCastException.
    /// </summary>
    public IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] genericArguments) =>
      new JetMetadataTypeLite(new JetMetadataGenericClassType(Info, genericArguments.Select(a => ((JetMetadataTypeLite) a).MetadataType).ToArray()));

    public bool IsGenericType => GenericParameterCount > 0;
    /// <summary>
    /// A null class type makes the comparison null &gt; 0, which is false.
    /// </summary>
    public bool IsConstructedGenericType => ClassType?.Arguments.Length > 0;
    public bool IsGenericTypeDefinition => IsGenericType && !IsConstructedGenericType;
    /// <summary>
    /// Built from the type info alone, without this type's arguments; null for non-class types.
    /// </summary>
    public IMetadataTypeLite GetGenericTypeDefinition() => Info?.ToClassType().ToLite();
    public bool IsTypeParameter => MetadataType is IMetadataTypeParameter;

    /// <summary>A member's type seen through this type: its type parameters replaced by this type's arguments.</summary>
    internal IMetadataType Substitute(IMetadataType type) => type.SubstituteGenericArguments(SubstitutionOf(ClassType));

    /// <summary>
    /// An owner that is not a class type gets an empty substitution map.
    /// </summary>
    internal static IDictionary<IMetadataTypeParameter, IMetadataType> SubstitutionOf(IMetadataClassType owner) =>
      owner == null ? new Dictionary<IMetadataTypeParameter, IMetadataType>() : MetadataUtil.GetSubstitutionDictionary(owner);

    /// <summary>
    /// Other implementations of the interface never compare equal. For non-class types the
    /// parameter count is 0, so both argument arrays are empty; open slots are null on both sides.
    /// </summary>
    public bool Equals(IMetadataTypeLite other) =>
      other is JetMetadataTypeLite lite && FullName == lite.FullName && Equals(Assembly, lite.Assembly) &&
      GenericArguments.SequenceEqual(lite.GenericArguments);
    public override bool Equals(object obj) => Equals(obj as IMetadataTypeLite);
    /// <summary>
    /// Equal views share a full name, so they also share a hash code.
    /// </summary>
    public override int GetHashCode() => FullName?.GetHashCode() ?? 0;
  }
}
