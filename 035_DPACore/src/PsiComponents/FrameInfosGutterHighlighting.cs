/*
 * Extends the frame-info highlighting with the state a gutter mark needs: its text control, a list
 * of inline highlightings grouped under it, and a hover handler. Related highlightings are
 * appended through AddRelatedHighlighting, which also records whether any of them was added in
 * reduced form. Its attributes match the base type's, with INFO severity and no overlap
 * resolution.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Presentation.Impl;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using static JetBrains.ReSharper.Feature.Services.Daemon.OverlapResolveKind;

namespace DPA.Core.PsiComponents
{
    [StaticSeverityHighlighting(
        Severity.INFO,
        typeof(DpaErrors),
        OverlapResolve = NONE,
        ToolTipFormatString = "ToolTipFormatString")]
    public class FrameInfosGutterHighlighting : FrameInfosHighlighting
    {
        public ITextControl TextControl { get; }
        /// <summary>
        /// This public mutable field is filled by AddRelatedHighlighting. It starts empty, keeps
        /// insertion order and allows duplicates.
        /// </summary>
        public List<FrameInfosHighlighting> RelatedHighlighters;
        public IGutterMarkHoverHandler GutterMarkHoverHandler { get; }
        public bool ContainsReducedHighlighting { get; private set; }

        public FrameInfosGutterHighlighting(
            FrameInfoInDocument frameInfo, IRangeMarker marker,
            Action reanalyzeAction, IHighlightingSettingsService highlightingSettingsService,
            FilterByStackFrame filterByStackFrame,
            SuppressActionsGenerator suppressActionsGenerator,
            Func<FrameInfosGutterHighlighting, IGutterMarkHoverHandler> gutterMarkHoverHandlerFactory,
            ITextControl textControl)
            : base(frameInfo, marker, reanalyzeAction, highlightingSettingsService, filterByStackFrame,
                suppressActionsGenerator)
        {
            TextControl = textControl;
            RelatedHighlighters = new List<FrameInfosHighlighting>();
            // The factory receives this instance while the constructor is still running. At that
            // moment TextControl and RelatedHighlighters are already set, but
            // GutterMarkHoverHandler is still null.
            GutterMarkHoverHandler = gutterMarkHoverHandlerFactory(this);
        }

        public void AddRelatedHighlighting(FrameInfosHighlighting highlighting, bool reduced)
        {
            RelatedHighlighters.Add(highlighting);
            // The flag only ever moves to true; a later non-reduced addition does not clear it.
            if (reduced)
            {
                ContainsReducedHighlighting = true;
            }
        }

        public override string ToString()
        {
            return $"Marker {Marker.DocumentRange}, SPs ({FrameInfos.AggregateString()})";
        }
    }
}
