/*
 * Defines a code-insights highlighting that shows the unit tests covering a declared element, and
 * carries that element's name and its coverage details with the visible entry. The constructor
 * packs the display rich text, the tooltip, the "more" text, the icon and the extra actions into a
 * rich-text code vision entry tagged with the provider's id. It then passes that entry, the range
 * and the provider to the base highlighting, and exposes the name and details through the
 * covering-tests interface.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.DocumentModel;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.ReSharper.Daemon.CodeInsights;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Rider.Model;
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CodeInsights
{
    /// <summary>
    /// Both attributes use HighlighterId, so the registered highlighter and the INFO-severity
    /// code-insights highlighting share one attribute id, and EffectType.NONE means the markup
    /// draws no effect of its own.
    /// </summary>
    [RegisterHighlighter(HighlighterId, GroupId = "Hidden", NotRecyclable = false,
        TransmitUpdates = true, EffectType = EffectType.NONE, Layer = HighlighterLayer.ADDITIONAL_SYNTAX)]
    [StaticSeverityHighlighting(Severity.INFO, typeof(HighlightingGroupIds.CodeInsights),
        OverlapResolve = OverlapResolveKind.NONE, AttributeId = HighlighterId)]
    internal class CoveringTestsCodeInsightsHighlighting : CodeInsightsHighlighting, ICoveringTestsCodeInsightsHighlighting
    {
        public const string HighlighterId = "CoveringTestsCodeInsights";

        /// <summary>
        /// A null extraActions is replaced with an empty list, so the code vision entry always gets
        /// a list.
        /// </summary>
        public CoveringTestsCodeInsightsHighlighting(DocumentRange range, [NotNull] string declaredElementName,
            [NotNull] IUnitTestsCoverageDetails coverageDetails,
            [NotNull] RichTextModel displayRichText, [NotNull] string tooltipText, [NotNull] string moreText,
            [NotNull] ICodeInsightsProvider provider, [CanBeNull] IconModel icon,
            List<CodeVisionEntryExtraActionModel> extraActions = null) :
            base(range, new RichTextCodeVisionEntry(displayRichText, provider.ProviderId, icon, moreText, tooltipText,
                extraActions ?? new List<CodeVisionEntryExtraActionModel>()), provider)
        {
            DeclaredElementName = declaredElementName;
            CoverageDetails = coverageDetails;
        }
        
        public string DeclaredElementName { get; }
        public IUnitTestsCoverageDetails CoverageDetails { get; }
    }
}
