// A target framework as the frontend shows it: its id and short name.
namespace JetBrains.Rider.Model
{
  public sealed record RdDotCoverTargetFrameworkMoniker(string Id, string ShortName);
}
