// Stands in for the host build script's file of a NuGet package made from a file item: its path in the package and its bytes.
using System;
using System.IO;
using System.Runtime.Versioning;
using JetBrains.Util.Storage;
using NuGet.Frameworks;
using NuGet.Packaging;

namespace JetBrains.Application.BuildScript.NuGetHelpers;

public sealed class SimpleFileItemPackageFile(ImmutableFileItem item) : IPackageFile
{
  public string Path => item.RelativePath.Path.Replace('/', System.IO.Path.DirectorySeparatorChar);

  public string? EffectivePath => Path;

  public FrameworkName? TargetFramework => null;

  public NuGetFramework? NuGetFramework => null;

  public DateTimeOffset LastWriteTime { get; } = DateTimeOffset.UtcNow;

  public Stream GetStream() => new MemoryStream(item.Bytes, false);

  public override string ToString() => item.RelativePath.ToString();
}
