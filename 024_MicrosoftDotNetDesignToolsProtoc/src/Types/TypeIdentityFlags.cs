/*
 * Bit flags on a type identity; ByRef is set for by-ref kinds.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol.Types;

[Flags]
public enum TypeIdentityFlags
{
    None = 0,
    ByRef = 1,
}
