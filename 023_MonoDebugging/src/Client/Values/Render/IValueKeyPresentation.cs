/*
 * Describes the key side of a shown value: its name, origin kind and flags, plus a declared type
 * and parent tag that may be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.Values.Render
{
  public interface IValueKeyPresentation
  {
    string KeyName { get; }
    ValueOriginKind ValueOriginKind { get; }
    ValueFlags Flags { get; }
    [CanBeNull]
    IMetadataTypeLite DeclaredType { get; }
    [CanBeNull]
    string ParentTag { get; }
  }
}
