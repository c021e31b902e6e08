/*
 * Describes a method: its owner and return types, parameters, modifier flags and generic state,
 * with conversions between a generic definition and its instantiations.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataMethodLite : IMetadataTypeMemberLite, IMetadataEntityLite, IMetadataVisibilityFlagsOwner, IEquatable<IMetadataMethodLite>
  {
    IMetadataTypeLite OwnerType { get; }

    /// <summary>
    /// Result type of this method. May be null for .ctors and static initializers.
    /// </summary>
    IMetadataTypeLite ReturnType { get; }

    IMetadataParameterLite[] Parameters { get; }

    bool IsConstructor { get; }

    bool IsStatic { get; }

    bool IsVirtual { get;  }

    bool IsNewSlot { get; }

    bool IsAbstract { get; }

    bool IsGenericMethod { get; }

    bool IsGenericMethodDefinition { get; }

    IMetadataTypeLite[] GenericArguments { get; }

    /// <summary>
    /// Fields and properties expose a MetadataToken struct and types an int, but methods expose the
    /// raw token as a uint.
    /// </summary>
    uint MetadataToken { get; }

    IMetadataMethodLite GetGenericDefinition();

    /// <summary>
    /// The params array lets callers pass the method type arguments one by one.
    /// </summary>
    IMetadataMethodLite MakeGenericMethod(params IMetadataTypeLite[] genericArguments);
  }
}
