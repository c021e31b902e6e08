/*
 * Helpers that test and build ValueFlags for metadata members: visibility bits from the member's
 * access checks, a static bit, and, for properties, whether a getter and a setter exist.
 */
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.Values.Render;

public static class ValueFlagsExtensions
{
  /// <summary>
  /// Returns true when any bit of flag is set, not all of them: Public|Static tested against Public
  /// gives true.
  /// </summary>
  public static bool HasFlagFast(this ValueFlags value, ValueFlags flag) => (value & flag) != 0;
}

public static class ValueFlagsUtil
{
  /// <summary>
  /// Each access check adds its own bit independently, so an owner that reports several gets their
  /// union; one that reports none gets None.
  /// </summary>
  public static ValueFlags GetVisibilityFlags(this IMetadataVisibilityFlagsOwner visibilityFlagsOwner)
  {
    var valueFlags = ValueFlags.None;
    if (visibilityFlagsOwner.IsPublic)
    {
      valueFlags |= ValueFlags.Public;
    }
    if (visibilityFlagsOwner.IsPrivate)
    {
      valueFlags |= ValueFlags.Private;
    }
    if (visibilityFlagsOwner.IsFamily) // this is actually Family flag
    {
      valueFlags |= ValueFlags.Protected;
    }
    if (visibilityFlagsOwner.IsAssembly) // aka Internal
    {
      valueFlags |= ValueFlags.Internal;
    }
    if (visibilityFlagsOwner.IsFamilyAndAssembly) // aka FamilyANDAssembly, aka PrivateProtected
    {
      valueFlags |= ValueFlags.PrivateProtected;
    }
    if (visibilityFlagsOwner.IsFamilyOrAssembly) // aka FamilyORAssembly, aka ProtectedInternal
    {
      valueFlags |= ValueFlags.ProtectedInternal;
    }

    return valueFlags;
  }

  public static ValueFlags GetStaticnessFlags(this IMetadataFieldLite field)
  {
    if (field.IsStatic)
    {
      return ValueFlags.Static;
    }
    return ValueFlags.None;
  }

  /// <summary>
  /// Fields get only their visibility and static bits.
  /// </summary>
  public static ValueFlags GetAllFlags(this IMetadataFieldLite field) =>
    field.GetVisibilityFlags() | field.GetStaticnessFlags();

  public static ValueFlags GetStaticnessFlags(this IMetadataMethodLite method)
  {
    if (method.IsStatic)
    {
      return ValueFlags.Static;
    }
    return ValueFlags.None;
  }

  public static ValueFlags GetStaticnessFlags(this IMetadataPropertyLite property)
  {
    // A property has no staticness of its own; it is taken from the getter, or from the setter
    // when there is no getter, and is None when neither exists.
    var method = property.Getter ?? property.Setter;
    if (method is null)
      return ValueFlags.None;
    return method.GetStaticnessFlags();
  }

  public static ValueFlags GetVisibilityFlags(this IMetadataPropertyLite property)
  {
    var method = property.Getter ?? property.Setter;
    if (method is null)
      return ValueFlags.None;
    return method.GetVisibilityFlags();
  }

  /// <summary>
  /// For example, a public static property with only a getter gives Public, Static and HasGetter.
  /// </summary>
  public static ValueFlags GetAllFlags(this IMetadataPropertyLite property)
  {
    var flags = property.GetVisibilityFlags() | property.GetStaticnessFlags();
    if (property.Getter is not null)
    {
      flags |= ValueFlags.HasGetter;
    }
    if (property.Setter is not null)
    {
      flags |= ValueFlags.HasSetter;
    }

    return flags;
  }
}
