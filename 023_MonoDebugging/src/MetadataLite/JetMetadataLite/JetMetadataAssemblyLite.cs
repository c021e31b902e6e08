using System;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps the host reader's assembly; two views are equal when their modules' Mvids are.
  /// </summary>
  public class JetMetadataAssemblyLite : IMetadataAssemblyLite
  {
    public JetMetadataAssemblyLite(IMetadataAssembly assembly)
    {
      MetadataAssembly = assembly;
    }

    public IMetadataAssembly MetadataAssembly { get; }
    public Guid Mvid => MetadataAssembly.Mvid;
    public string Name => MetadataAssembly.AssemblyName?.Name;
    public string FullName => MetadataAssembly.AssemblyName?.FullName;
    /// <summary>The assembly's own row, the only one of its table.</summary>
    public MetadataToken? MetadataToken => new MetadataToken(0x20000001);

    public bool Equals(IMetadataAssemblyLite other) => other != null && Mvid == other.Mvid;
    public override bool Equals(object obj) => Equals(obj as IMetadataAssemblyLite);
    public override int GetHashCode() => Mvid.GetHashCode();
  }
}
