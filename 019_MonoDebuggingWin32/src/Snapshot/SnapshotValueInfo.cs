using JetBrains.Annotations;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.Snapshot
{
  /// <summary>
  /// What is kept of one value of a recorded frame: its name, where it came from, the flags it is shown with and its
  /// declared type (null when unknown). The value itself is not kept: a recording cannot read it again.
  /// </summary>
  public class SnapshotValueInfo
  {
    public SnapshotValueInfo([NotNull] string name, ValueOriginKind originKind, ValueFlags defaultFlags,
      [CanBeNull] IMetadataTypeLite declaredType)
    {
      Name = name;
      OriginKind = originKind;
      DefaultFlags = defaultFlags;
      DeclaredType = declaredType;
    }

    [NotNull]
    public string Name { get; }

    public ValueOriginKind OriginKind { get; }

    public ValueFlags DefaultFlags { get; }

    [CanBeNull]
    public IMetadataTypeLite DeclaredType { get; }
  }
}
