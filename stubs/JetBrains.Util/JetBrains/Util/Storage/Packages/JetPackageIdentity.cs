// Stands in for the platform's identity of a NuGet package: its id and version.

namespace JetBrains.Util.Storage.Packages;

public sealed record JetPackageIdentity(string Id, string Version)
{
  public override string ToString() => $"{Id}.{Version}";

  public string ToSlashString() => $"{Id}/{Version}";
}
