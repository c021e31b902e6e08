/*
 * Immutable description of how a value's key is shown: its name, origin kind, flags, and an
 * optional declared type and parent tag, all fixed at construction.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.Values.Render;

/// <summary>
/// declaredType and parentTag may be omitted, and then they stay null.
/// </summary>
public class ValueKeyPresentation(
  string keyName,
  ValueOriginKind valueOriginKind,
  ValueFlags flags,
  [CanBeNull] IMetadataTypeLite declaredType = null,
  [CanBeNull] string parentTag = null)
  : IValueKeyPresentation
{
  public string KeyName { get; } = keyName;
  public ValueOriginKind ValueOriginKind { get; } = valueOriginKind;
  public ValueFlags Flags { get; } = flags;
  public IMetadataTypeLite DeclaredType { get; } = declaredType;
  public string ParentTag { get; } = parentTag;
}
