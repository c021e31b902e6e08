/*
 * Supplies the document summary indicator context for a text control through Rd data rules.
 * GetDataRules adds a rule only for text control constants, and that rule later gets the host
 * manager from the data context and asks it for that control's indicator.
 */
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary;
using JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.Rider.Model;
using JetBrains.Util;
using System.Collections.Generic;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.DocumentSummary
{
  [ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class DotCoverDocumentSummaryDataRuleProvider : IRdDataRuleProvider
  {
    public IEnumerable<IDataRule> GetDataRules(RdDataConstant constant)
    {
      // Any other constant yields no rules.
      if (!(constant is TextControlConstant textControl))
        return EmptyList<IDataRule>.Instance;

      return DataRules.AddRule("DocumentSummaryContext",
        DocumentSummaryDataConstants.IndicatorContext,
        x => GetIndicatorContext(x, textControl.Id));
    }

    private static DocumentSummaryContext GetIndicatorContext(IDataContext context, TextControlId textControlId)
    {
      var documentSummaryHostManager = context.TryGetComponent<RiderDocumentSummaryHostManager>();

      // A missing id or manager gives a null context rather than an exception.
      if (textControlId == null || documentSummaryHostManager == null)
        return null;

      return documentSummaryHostManager.GetIndicator(textControlId)?.CreateContext();
    }
  }
}
