/*
 * Wraps a Soft debugger method mirror so it can be used through the lite metadata method
 * interface. Flags and names are read straight from the mirror, while types, parameters,
 * attributes and generic arguments are converted through MirrorsToLite and built again as new
 * arrays on every access. Generic instantiation unwraps the lite type arguments back into type
 * mirrors before calling the mirror. Equality and hashing delegate to the wrapped MethodMirror, so
 * two wrappers around equal mirrors are interchangeable as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  public class SoftMetadataMethodMirrorLite : IMetadataMethodLite
  {
    public MethodMirror MethodMirror { get; }

    public SoftMetadataMethodMirrorLite(MethodMirror methodMirror)
    {
      MethodMirror = methodMirror;
    }

    public bool HasCustomAttribute(string attributeName)
    {
      // The name must exactly match the full name of the type that declares the attribute
      // constructor; the comparison is ordinal, and true is passed to GetCustomAttributes for
      // inherited attributes.
      return MethodMirror.GetCustomAttributes(true).Any(am => am.Constructor.DeclaringType.FullName.Equals(attributeName, StringComparison.Ordinal));
    }

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => MethodMirror.GetCustomAttributes(true).Select(am => MirrorsToLite.ToLite(am)).ToArray();

    public string Name => MethodMirror.Name;
    public bool IsSpecialName => MethodMirror.IsSpecialName;
    public bool IsRTSpecialName => IsSpecialName;
    public IMetadataTypeLite DeclaringType => MirrorsToLite.ToLite(MethodMirror.DeclaringType);
    public bool IsPrivate => MethodMirror.IsPrivate;
    public bool IsPublic => MethodMirror.IsPublic;
    public bool IsFamily => MethodMirror.IsFamily;
    public bool IsFamilyAndAssembly => MethodMirror.IsFamilyAndAssembly;
    public bool IsFamilyOrAssembly => MethodMirror.IsFamilyOrAssembly;
    public bool IsAssembly => MethodMirror.IsAssembly;
    /// <summary>
    /// Returns the same value as DeclaringType.
    /// </summary>
    public IMetadataTypeLite OwnerType => DeclaringType;
    public IMetadataTypeLite ReturnType => MirrorsToLite.ToLite(MethodMirror.ReturnType);
    public IMetadataParameterLite[] Parameters => MethodMirror.GetParameters().Select(pm => MirrorsToLite.ToLite(pm)).ToArray();
    public bool IsConstructor => MethodMirror.IsConstructor;
    public bool IsStatic => MethodMirror.IsStatic;
    public bool IsVirtual => MethodMirror.IsVirtual;
    public bool IsNewSlot => MethodMirror.IsNewSlot;
    public bool IsAbstract => MethodMirror.IsAbstract;
    public bool IsGenericMethod => MethodMirror.IsGenericMethod;
    public bool IsGenericMethodDefinition => MethodMirror.IsGenericMethodDefinition;
    /// <summary>
    /// Uses the Safe variant of the generic-argument lookup from the utilities namespace.
    /// </summary>
    public IMetadataTypeLite[] GenericArguments => MethodMirror.GetGenericArgumentsSafe().Select(t => MirrorsToLite.ToLite(t)).ToArray();

    /// <summary>
    /// Exposed as a raw uint cast from the mirror's token.
    /// </summary>
    public uint MetadataToken => (uint)MethodMirror.MetadataToken;
    public IMetadataMethodLite GetGenericDefinition()
    {
      return MirrorsToLite.ToLite(MethodMirror.GetGenericMethodDefinitionSafe());
    }

    public IMetadataMethodLite MakeGenericMethod(params IMetadataTypeLite[] genericArguments)
    {
      // Each argument is cast to SoftMetadataTypeLite to reach its TypeMirror, so passing any
      // other IMetadataTypeLite implementation throws InvalidCastException.
      return MirrorsToLite.ToLite(MethodMirror.MakeGenericMethod(genericArguments.Select(t => ((SoftMetadataTypeLite)t).TypeMirror)
                                                                              .ToArray()));
    }

    protected bool Equals(SoftMetadataMethodMirrorLite other)
    {
      return Equals(MethodMirror, other.MethodMirror);
    }

    /// <summary>
    /// Routes through the object overload so the null, reference and exact-type checks apply.
    /// </summary>
    public bool Equals(IMetadataMethodLite other) => Equals((object)other);

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Requires the exact runtime type, so a subclass instance never equals a base instance
      // around the same mirror.
      if (obj.GetType() != GetType()) return false;
      return Equals((SoftMetadataMethodMirrorLite)obj);
    }

    public override int GetHashCode()
    {
      // A null mirror hashes to 0, which stays consistent with Equals treating two null mirrors as
      // equal.
      return MethodMirror == null ? 0 : MethodMirror.GetHashCode();
    }
  }
}
