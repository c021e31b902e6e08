// Stands in for the coverage engine's tooltip of a line marker: the tests that cover the line.
using System.Collections.Generic;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;

public interface IUnitTestsCoverageMarkerTooltipBuilder
{
  RichTextBlock BuildTooltip(List<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements);
}
