/*
 * Presents a debuggee assembly to the metadata-lite layer, reading its name, full name, token and
 * MVID from the mirror on each access instead of caching them.
 */
using System;
using JetBrains.Metadata.Access;
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// A mirrored assembly; two are equal when their module MVIDs match.
  /// </summary>
  public class SoftMetadataAssemblyLite : IMetadataAssemblyLite
  {
    public SoftMetadataAssemblyLite(AssemblyMirror assemblyMirror)
    {
      AssemblyMirror = assemblyMirror;
    }

    public AssemblyMirror AssemblyMirror { get; }

    public Guid Mvid => AssemblyMirror.ManifestModule.ModuleVersionId;
    public string Name => AssemblyMirror.GetName().Name;
    public string FullName => AssemblyMirror.GetName().FullName;
    /// <summary>
    /// The mirror's token goes through its 32-bit value to reach the lite token type.
    /// </summary>
    public MetadataToken? MetadataToken => (MetadataToken) AssemblyMirror.Metadata.MetadataToken.ToUInt32();

    /// <summary>
    /// Equality and the hash both use only the manifest module's MVID, so wrappers around different
    /// mirror instances of one assembly compare equal.
    /// </summary>
    public bool Equals(IMetadataAssemblyLite other) => other != null && Mvid == other.Mvid;
    public override bool Equals(object obj) => Equals(obj as IMetadataAssemblyLite);
    public override int GetHashCode() => Mvid.GetHashCode();
  }
}
