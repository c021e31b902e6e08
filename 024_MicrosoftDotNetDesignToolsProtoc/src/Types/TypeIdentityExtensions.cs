/*
 * Shortcut checks on a TypeIdentity: whether its kind is WellKnown, and whether it equals the
 * identity FromType builds for object or for void.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol.Types;

public static class TypeIdentityExtensions
{
    public static bool IsWellKnownType(this TypeIdentity typeIdentity)
    {
        return typeIdentity.Kind == TypeIdentityKind.WellKnown;
    }

    public static bool IsObject(this TypeIdentity typeIdentity)
    {
        // An identity without an assembly name is never reported as object, even when its type
        // name matches.
        return typeIdentity.HasAssemblyName && typeIdentity.Equals(TypeIdentity.FromType<object>());
    }

    public static bool IsVoid(this TypeIdentity typeIdentity)
    {
        return typeIdentity.HasAssemblyName && typeIdentity.Equals(TypeIdentity.FromType(typeof(void)));
    }
}
