// Stands in for the coverage engine's coverage of one statement.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public interface ICoverageDetails
{
  bool IsCovered { get; }
}
