/*
 * Answers the lite method queries from the host method's flags, and builds return and parameter
 * types by putting the owner's generic arguments and any bound method arguments into the declared
 * types. MakeGenericMethod and GetGenericDefinition build new wrappers over the same host method
 * and leave this one unchanged. A definition and its instantiations therefore differ only in the
 * stored method arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps a host reader's method as seen through its owner type; a generic method made by
  /// MakeGenericMethod also carries its method arguments.
  /// </summary>
  public class JetMetadataMethodLite : IMetadataMethodLite
  {
    /// <summary>
    /// Null when no class owner was given; OwnerType and DeclaringType then fall back to the
    /// method's declaring type.
    /// </summary>
    private readonly IMetadataClassType myOwner;
    /// <summary>
    /// Never null: an empty array marks a definition or a non-generic method, and
    /// IsGenericMethodDefinition tells these two apart by it.
    /// </summary>
    private readonly IMetadataType[] myMethodArguments;

    public JetMetadataMethodLite(IMetadataMethod method, IMetadataClassType owner, IMetadataType[] methodArguments = null)
    {
      Method = method;
      myOwner = owner;
      myMethodArguments = methodArguments ?? Array.Empty<IMetadataType>();
    }

    public IMetadataMethod Method { get; }

    private MethodAttributes Access => Method.Attributes & MethodAttributes.MemberAccessMask;

    /// <summary>
    /// Starts from the owner's substitution and adds one pair for each method type parameter that
    /// has an argument. With two type parameters and one argument, only the first is mapped and the
    /// second stays as declared.
    /// </summary>
    private IMetadataType Substitute(IMetadataType type)
    {
      var substitution = JetMetadataTypeLite.SubstitutionOf(myOwner);
      for (var i = 0; i < Method.TypeParameters.Length && i < myMethodArguments.Length; i++)
        substitution[Method.TypeParameters[i]] = myMethodArguments[i];
      return type.SubstituteGenericArguments(substitution);
    }

    public bool HasCustomAttribute(string attributeName) => Method.HasCustomAttribute(attributeName);
    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => Method.CustomAttributes.Select(JetMetadataToLite.ToLite).ToArray();
    public string Name => Method.Name;
    public bool IsSpecialName => (Method.Attributes & MethodAttributes.SpecialName) != 0;
    public bool IsRTSpecialName => (Method.Attributes & MethodAttributes.RTSpecialName) != 0;
    public IMetadataTypeLite DeclaringType => OwnerType;
    public bool IsPrivate => Access == MethodAttributes.Private;
    public bool IsPublic => Access == MethodAttributes.Public;
    public bool IsFamily => Access == MethodAttributes.Family;
    public bool IsFamilyAndAssembly => Access == MethodAttributes.FamANDAssem;
    public bool IsFamilyOrAssembly => Access == MethodAttributes.FamORAssem;
    public bool IsAssembly => Access == MethodAttributes.Assembly;

    public IMetadataTypeLite OwnerType => ((IMetadataType) myOwner ?? Method.DeclaringType.ToClassType()).ToLite();
    public IMetadataTypeLite ReturnType => IsConstructor ? null : Substitute(Method.ReturnValue.Type).ToLite();

    /// <summary>
    /// Each parameter keeps its position as its Index and gets its type already substituted, so the
    /// parameter wrapper needs no owner.
    /// </summary>
    public IMetadataParameterLite[] Parameters =>
      Method.Parameters.Select((p, i) => (IMetadataParameterLite) new JetMetadataParameterLite(p, i, Substitute(p.Type))).ToArray();

    /// <summary>
    /// Needs both the runtime-special flag and one of the two constructor names, so a method named
    /// ".ctor" without the flag is not a constructor.
    /// </summary>
    public bool IsConstructor => IsRTSpecialName && (Name == ".ctor" || Name == ".cctor");
    public bool IsStatic => (Method.Attributes & MethodAttributes.Static) != 0;
    public bool IsVirtual => (Method.Attributes & MethodAttributes.Virtual) != 0;
    public bool IsNewSlot => (Method.Attributes & MethodAttributes.NewSlot) != 0;
    public bool IsAbstract => (Method.Attributes & MethodAttributes.Abstract) != 0;
    public bool IsGenericMethod => Method.TypeParameters.Length > 0;
    public bool IsGenericMethodDefinition => IsGenericMethod && myMethodArguments.Length == 0;
    public IMetadataTypeLite[] GenericArguments => myMethodArguments.Select(JetMetadataToLite.ToLite).ToArray();
    public uint MetadataToken => Method.Token.Value;

    public IMetadataMethodLite GetGenericDefinition() => new JetMetadataMethodLite(Method, myOwner);

    /// <summary>
    /// Each argument must be a JetMetadataTypeLite, because the cast throws InvalidCastException
    /// for any other lite type.
    /// </summary>
    public IMetadataMethodLite MakeGenericMethod(params IMetadataTypeLite[] genericArguments) =>
      new JetMetadataMethodLite(Method, myOwner, genericArguments.Select(a => ((JetMetadataTypeLite) a).MetadataType).ToArray());

    /// <summary>
    /// Equal when the host method, the owner and the bound method arguments all match, so the same
    /// method seen through two owners gives two different values. The hash uses the host method
    /// alone, which equal wrappers share.
    /// </summary>
    public bool Equals(IMetadataMethodLite other) =>
      other is JetMetadataMethodLite lite && Equals(Method, lite.Method) && Equals(OwnerType, lite.OwnerType) &&
      GenericArguments.SequenceEqual(lite.GenericArguments);
    public override bool Equals(object obj) => Equals(obj as IMetadataMethodLite);
    public override int GetHashCode() => Method.GetHashCode();
  }
}
