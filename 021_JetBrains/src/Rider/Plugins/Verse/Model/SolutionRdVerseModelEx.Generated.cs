/*
 * Extension that returns the Verse model attached to a protocol Solution under the key
 * rdVerseModel, creating it on first request.
 */
#pragma warning disable 1591

namespace Rider.Plugins.Verse.Model
{
  public static class SolutionRdVerseModelEx
  {
    public static Rider.Plugins.Verse.Model.RdVerseModel GetRdVerseModel(this JetBrains.Rider.Model.Solution solution) => solution.GetOrCreateExtension("rdVerseModel", () => new Rider.Plugins.Verse.Model.RdVerseModel());
  }
}
#pragma warning restore 1591
