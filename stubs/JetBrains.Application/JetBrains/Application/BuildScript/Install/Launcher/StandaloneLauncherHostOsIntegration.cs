// Stands in for the host launcher's artifact describing how the installed product ties into the operating system: file and folder associations and launchers.
using System.Collections.Generic;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Build;
using JetBrains.Util;

namespace JetBrains.Application.BuildScript.Install.Launcher;

[BuildArtifact(Cardinality.ExactlyOne)]
public sealed class StandaloneLauncherHostOsIntegration
{
  public StandaloneLauncherHostOsIntegration(ProductNameAndVersionArtifact product, string fullMarketingVersion,
    IReadOnlyList<FileAssociationEntry> fileAssociationEntries, IReadOnlyList<DirectoryAssociationEntry> directoryAssociationEntries,
    bool ensureFileAssociations, IReadOnlyList<LauncherLocation> launcherLocations)
  {
    Product = product;
    FullMarketingVersion = fullMarketingVersion;
    FileAssociationEntries = fileAssociationEntries;
    DirectoryAssociationEntries = directoryAssociationEntries;
    EnsureFileAssociations = ensureFileAssociations;
    LauncherLocations = launcherLocations;
  }

  public ProductNameAndVersionArtifact Product { get; }
  public string FullMarketingVersion { get; }
  public IReadOnlyList<FileAssociationEntry> FileAssociationEntries { get; }
  public IReadOnlyList<DirectoryAssociationEntry> DirectoryAssociationEntries { get; }
  public bool EnsureFileAssociations { get; }
  public IReadOnlyList<LauncherLocation> LauncherLocations { get; }

  public sealed class LauncherLocation
  {
    public JetMsilableRuntimeId? MsilableRuntimeId { get; set; }

    public RelativePath? PathRelativeToPackage { get; set; }

    public override string ToString() => $"{MsilableRuntimeId}: {PathRelativeToPackage}";
  }
}
