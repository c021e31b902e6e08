/*
 * Defines two small value types: a record pairing a function identifier with its name parts, and a
 * start/end range with a validity check.
 */
using System.Buffers.Binary;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using DPA.Core.Model;
using JetBrains.Common.Util;
using JetBrains.Common.Util.Metadata;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services.EventHandlers
{
    public record HotspotPayload(FunctionUIDm Fuid, MethodNameParts Name);

    public readonly record struct HotspotRange(ulong Start, ulong End)
    {
        /// <summary>
        /// Valid only when Start is nonzero and strictly below End, so (0, 10) and (5, 5) both
        /// fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsValid() => Start > 0 && Start < End;
    }
}
