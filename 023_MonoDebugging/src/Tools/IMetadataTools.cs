/*
 * Extends the two-parameter metadata tools with a type's fields, properties and events: it lists
 * each kind, names a member and tells whether it is static. All parameters and returned arrays are
 * marked non-null, so a type with no members of a kind yields an empty array.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.Tools
{
  public interface IMetadataTools<TMetaType, TMetaMethod, TMetaField, TMetaProperty, TMetaEvent> : IMetadataTools<TMetaType, TMetaMethod>
  {
    [NotNull] TMetaField[] GetFields([NotNull] TMetaType type);

    [NotNull] TMetaProperty[] GetProperties([NotNull] TMetaType type);

    [NotNull] TMetaEvent[] GetEvents([NotNull] TMetaType type);

    [NotNull] string GetName([NotNull] TMetaField field);

    [NotNull] string GetName([NotNull] TMetaProperty property);

    [NotNull] string GetName([NotNull] TMetaEvent @event);

    bool IsStatic([NotNull] TMetaField field);

    bool IsStatic([NotNull] TMetaProperty property);

    bool IsStatic([NotNull] TMetaEvent @event);
  }
}
