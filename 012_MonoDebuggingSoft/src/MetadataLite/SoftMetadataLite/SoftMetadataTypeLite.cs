/*
 * Presents a debuggee type mirror to the evaluation core's lite metadata model. Most members read
 * straight from the mirror on each call and convert related mirrors through MirrorsToLite. A few
 * members derive what the runtime doesn't report directly: the declaring type comes from the name,
 * visibility from the attribute mask, and the metadata element type from array, pointer, by-ref
 * and core-library checks. Generic instantiation is refused for any non-empty argument list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Reader.API;
using Mono.Debugger.Soft;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// Wraps a TypeMirror; equality and hashing defer to the wrapped mirror.
  /// </summary>
  public class SoftMetadataTypeLite : IMetadataTypeLite
  {
    private const BindingFlags AllDeclared = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

    public SoftMetadataTypeLite(TypeMirror typeMirror)
    {
      TypeMirror = typeMirror;
    }

    public TypeMirror TypeMirror { get; }

    /// <summary>
    /// The attribute's declaring type full name is compared ordinally, so attributeName must
    /// include the namespace. Passing true to GetCustomAttributes includes inherited attributes.
    /// </summary>
    public bool HasCustomAttribute(string attributeName) =>
      TypeMirror.GetCustomAttributes(true).Any(am => am.Constructor.DeclaringType.FullName.Equals(attributeName, StringComparison.Ordinal));

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => TypeMirror.GetCustomAttributes(true).Select(MirrorsToLite.ToLite).ToArray();

    public string Name => TypeMirror.Name;
    public bool IsSpecialName => (TypeMirror.Attributes & TypeAttributes.SpecialName) != 0;
    public bool IsRTSpecialName => (TypeMirror.Attributes & TypeAttributes.RTSpecialName) != 0;
    /// <summary>
    /// The runtime reports no declaring type, so it is looked up by the name before the last '+'.
    /// </summary>
    public IMetadataTypeLite DeclaringType
    {
      get
      {
        // For Outer+Inner, the prefix Outer is looked up in the same assembly, and for A+B+C the
        // prefix is A+B. A name without '+' has no declaring type.
        var plus = FullName.LastIndexOf('+');
        return plus < 0 ? null : MirrorsToLite.ToLite(TypeMirror.Assembly.GetType(FullName.Substring(0, plus)));
      }
    }

    /// <summary>
    /// Masks out all but the visibility bits, so each check below compares against one exact
    /// visibility value.
    /// </summary>
    private TypeAttributes Visibility => TypeMirror.Attributes & TypeAttributes.VisibilityMask;
    /// <summary>
    /// A top-level non-public type and a nested private one both count as private. A top-level
    /// non-public type is not IsAssembly, because that check tests only the nested value.
    /// </summary>
    public bool IsPrivate => Visibility == TypeAttributes.NestedPrivate || Visibility == TypeAttributes.NotPublic;
    public bool IsPublic => Visibility == TypeAttributes.Public || Visibility == TypeAttributes.NestedPublic;
    public bool IsFamily => Visibility == TypeAttributes.NestedFamily;
    public bool IsFamilyAndAssembly => Visibility == TypeAttributes.NestedFamANDAssem;
    public bool IsFamilyOrAssembly => Visibility == TypeAttributes.NestedFamORAssem;
    public bool IsAssembly => Visibility == TypeAttributes.NestedAssembly;

    public IMetadataTypeLite BaseType => MirrorsToLite.ToLite(TypeMirror.BaseType);
    public IReadOnlyCollection<IMetadataTypeLite> ImplementedInterfaces => TypeMirror.GetInterfaces().Select(MirrorsToLite.ToLite).ToArray();

    public IEnumerable<IMetadataFieldLite> GetFields() => TypeMirror.GetFields().Select(MirrorsToLite.ToLite);
    public IEnumerable<IMetadataPropertyLite> GetProperties() => TypeMirror.GetProperties().Select(MirrorsToLite.ToLite);
    public IEnumerable<IMetadataMethodLite> GetMethods() => TypeMirror.GetMethods().Select(MirrorsToLite.ToLite);

    /// <summary>
    /// A non-generic type gets an empty array without asking the mirror.
    /// </summary>
    public IMetadataTypeLite[] GenericArguments => IsGenericType ? TypeMirror.GetGenericArguments().Select(MirrorsToLite.ToLite).ToArray() : Array.Empty<IMetadataTypeLite>();
    /// <summary>
    /// Counts the same generic arguments, so it always equals GenericArguments.Length.
    /// </summary>
    public int GenericParameterCount => IsGenericType ? TypeMirror.GetGenericArguments().Length : 0;
    public int MetadataToken => TypeMirror.MetadataToken;
    public string FullName => TypeMirror.FullName;

    /// <summary>
    /// The name without namespace and without the generic arity suffix, e.g. List for List`1.
    /// </summary>
    public string ShortName
    {
      get
      {
        var name = TypeMirror.Name;
        var tick = name.IndexOf('`');
        return tick < 0 ? name : name.Substring(0, tick);
      }
    }

    /// <summary>
    /// Built as FullName, then a comma and a space, then the assembly's full name.
    /// </summary>
    public string AssemblyQualifiedName => FullName + ", " + TypeMirror.Assembly.GetName().FullName;
    public bool IsEnum => TypeMirror.IsEnum;
    public bool IsClass => TypeMirror.IsClass;
    public bool IsClassLike => TypeMirror.IsClass || TypeMirror.IsInterface;
    public bool IsArray => TypeMirror.IsArray;
    /// <summary>
    /// The rank is asked for only on arrays; every other type gives 0.
    /// </summary>
    public int ArrayRank => TypeMirror.IsArray ? TypeMirror.GetArrayRank() : 0;
    public bool IsPointer => TypeMirror.IsPointer;
    public bool IsByRef => TypeMirror.IsByRef;
    public bool IsInterface => TypeMirror.IsInterface;
    public IMetadataTypeLite ElementType => MirrorsToLite.ToLite(TypeMirror.GetElementType());
    public IMetadataTypeLite EnumUnderlyingType => IsEnum ? MirrorsToLite.ToLite(TypeMirror.EnumUnderlyingType) : null;
    /// <summary>
    /// A type counts as core-library when its assembly equals the root domain's core library.
    /// </summary>
    public bool IsCorLibType => TypeMirror.Assembly.Equals(TypeMirror.VirtualMachine.RootDomain.Corlib);

    public ElementType GetMetadataElementType()
    {
      // A rank-1 array gives SzArray and any other rank gives Array; for example int[] gives
      // SzArray and int[,] gives Array.
      if (IsArray) return ArrayRank == 1 ? JetBrains.Metadata.Reader.API.ElementType.SzArray : JetBrains.Metadata.Reader.API.ElementType.Array;
      if (IsPointer) return JetBrains.Metadata.Reader.API.ElementType.Ptr;
      if (IsByRef) return JetBrains.Metadata.Reader.API.ElementType.ByRef;
      // Only core-library types are looked up as primitives by full name. When that lookup gives
      // null, or the type is outside the core library, value types become ValueType and everything
      // else becomes Class.
      return (IsCorLibType ? InterpreterMetadataEx.PrimitiveElementType(FullName) : null) ??
        (TypeMirror.IsValueType ? JetBrains.Metadata.Reader.API.ElementType.ValueType : JetBrains.Metadata.Reader.API.ElementType.Class);
    }

    public IMetadataAssemblyLite Assembly => MirrorsToLite.ToLite(TypeMirror.Assembly);

    /// <summary>
    /// The enum's literal fields in declaration order, each value read from the debuggee.
    /// </summary>
    public IReadOnlyList<(string name, ValueType value)> GetEnumElements() =>
      TypeMirror.GetFields().Where(f => f.IsStatic && f.IsLiteral)
        .Select(f => (f.Name, (ValueType) ((PrimitiveValue) TypeMirror.GetValue(f)).Value)).ToArray();

    /// <summary>
    /// The soft debugger's protocol has no command that instantiates a generic type; without arguments the type is itself.
    /// </summary>
    public IMetadataTypeLite MakeGenericType(IMetadataTypeLite[] genericArguments) => genericArguments.Length == 0 ? this :
      throw new NotSupportedException("The Mono runtime cannot construct generic type " + FullName + " for the debugger");

    public bool IsGenericType => TypeMirror.IsGenericType;
    /// <summary>
    /// Any generic type that is not a definition is treated as constructed.
    /// </summary>
    public bool IsConstructedGenericType => TypeMirror.IsGenericType && !TypeMirror.IsGenericTypeDefinition;
    public bool IsGenericTypeDefinition => TypeMirror.IsGenericTypeDefinition;
    /// <summary>A type that is not a constructed generic one is its own definition (the runtime refuses to give one).</summary>
    public IMetadataTypeLite GetGenericTypeDefinition() => IsConstructedGenericType ? MirrorsToLite.ToLite(TypeMirror.GetGenericTypeDefinition()) : this;
    /// <summary>A generic parameter's token points into the GenericParam table (0x2A).</summary>
    public bool IsTypeParameter => (uint) TypeMirror.MetadataToken >> 24 == 0x2A;

    /// <summary>
    /// Compares the wrapped mirrors with object.Equals, so two wrappers built separately for one
    /// mirror compare equal. An object that is not a SoftMetadataTypeLite never equals this one.
    /// </summary>
    public bool Equals(IMetadataTypeLite other) => other is SoftMetadataTypeLite lite && Equals(TypeMirror, lite.TypeMirror);
    public override bool Equals(object obj) => Equals(obj as IMetadataTypeLite);
    /// <summary>
    /// A null mirror hashes to 0, which keeps the hash consistent with the null-tolerant Equals.
    /// </summary>
    public override int GetHashCode() => TypeMirror == null ? 0 : TypeMirror.GetHashCode();
  }
}
