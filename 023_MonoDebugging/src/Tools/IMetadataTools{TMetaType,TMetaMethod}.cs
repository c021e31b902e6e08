/*
 * Declares type and method queries that a metadata model must answer, independent of how that
 * model represents types and methods. GetMethods defaults its flags to BindingFlags.Default, which
 * is 0.
 */
using System.Collections.Generic;
using System.Reflection;
using JetBrains.Annotations;

namespace Mono.Debugging.Tools
{
  /// <summary>
  /// Type and method queries over a metadata model, whatever types it represents them with.
  /// </summary>
  public interface IMetadataTools<TMetaType, TMetaMethod>
  {
    IEqualityComparer<TMetaType> TypeComparer { get; }

    [NotNull] TMetaMethod[] GetMethods([NotNull] TMetaType type, BindingFlags flags = BindingFlags.Default);

    /// <summary>
    /// The name overload also filters by method name, matching case-sensitively unless told
    /// otherwise.
    /// </summary>
    [NotNull] TMetaMethod[] GetMethods([NotNull] TMetaType typeInfo, string name, bool caseSensitive = true, BindingFlags flags = BindingFlags.Default);

    TMetaType GetDeclaringType([NotNull] TMetaMethod method);

    TMetaType GetDeclaringType([NotNull] TMetaType type);

    [NotNull] TMetaType[] GetNestedTypes([NotNull] TMetaType type);

    [NotNull] string GetFullyQualifiedName([NotNull] TMetaType type);

    [NotNull] string GetShortName([NotNull] TMetaType type);

    bool IsStatic([NotNull] TMetaMethod method);

    bool TypeIsAvailable(string typeName, TMetaMethod metaMethod);

    TMetaType GetReturnType([NotNull] TMetaMethod method);

    TMetaType GetBaseType([NotNull] TMetaType type);
  }
}
