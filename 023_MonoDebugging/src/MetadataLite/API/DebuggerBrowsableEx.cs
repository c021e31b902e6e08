/*
 * Reads the DebuggerBrowsable state from the known attributes of a metadata-lite entity or member,
 * taking the first such attribute found.
 */
using System.Diagnostics;
using System.Linq;

namespace Mono.Debugging.MetadataLite.API
{
  public static class DebuggerBrowsableEx
  {
    /// <summary>The state of the entity's [DebuggerBrowsable]; null when it has none.</summary>
    public static DebuggerBrowsableState? GetDebuggerBrowsableState(this IMetadataEntityLite entity) =>
      entity.GetKnownAttributes().OfType<DebuggerBrowsableAttribute>().FirstOrDefault()?.State;

    /// <summary>
    /// A member that is not also an entity gives null, the same answer as an entity without the
    /// attribute.
    /// </summary>
    public static DebuggerBrowsableState? GetDebuggerBrowsableState(this IMetadataTypeMemberLite member) =>
      (member as IMetadataEntityLite)?.GetDebuggerBrowsableState();
  }
}
