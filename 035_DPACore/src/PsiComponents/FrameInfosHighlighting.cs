/*
 * A DPA highlighting over a range marker that holds one or more frame infos, plus the services its
 * bulb actions use: the suppress-actions generator, the settings service behind the on/off toggle,
 * the stack-frame filter and a reanalyze callback. Validity and range both come straight from the
 * marker, so the highlighting counts as valid only while the marker does.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Presentation.Impl;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.Util;
using static JetBrains.ReSharper.Feature.Services.Daemon.OverlapResolveKind;

namespace DPA.Core.PsiComponents
{
    [StaticSeverityHighlighting(
        Severity.INFO,
        typeof(DpaErrors),
        OverlapResolve = NONE,
        ToolTipFormatString = "ToolTipFormatString")]
    public class FrameInfosHighlighting : IHighlighting
    {
        public IRangeMarker Marker { get; set; }
        public ImmutableArray<FrameInfoInDocument> FrameInfos { get; set; }
        public SuppressActionsGenerator ActionsGenerator { get; }
        public Action ReanalyzeAction { get; }
        public IHighlightingSettingsService HighlightingSettingsService { get; }
        public FilterByStackFrame FilterByStackFrame { get; }
        public FrameInfosHighlighting(
            FrameInfoInDocument frameInfo, IRangeMarker marker,
            Action reanalyzeAction, IHighlightingSettingsService highlightingSettingsService,
            FilterByStackFrame filterByStackFrame,
            SuppressActionsGenerator suppressActionsGenerator)
        {
            FilterByStackFrame = filterByStackFrame;
            Marker = marker;
            // Starting from a one-element array means FrameInfos is never empty or a default
            // ImmutableArray after construction, so Add and AddRange below work on it directly.
            FrameInfos = ImmutableArray.Create(frameInfo);
            ActionsGenerator = suppressActionsGenerator;
            ReanalyzeAction = reanalyzeAction;
            HighlightingSettingsService = highlightingSettingsService;
        }

        public string ToolTip => "Tooltip";

        public string ErrorStripeToolTip => "ErrorStripeToolTip";


        public bool IsValid()
        {
            return Marker.IsValid;
        }

        public DocumentRange CalculateRange()
        {
            return Marker.DocumentRange;
        }

        public void AddFrameInfo(FrameInfoInDocument frameInfo)
        {
            // ImmutableArray.Add returns a new array, so the property is reassigned. Code that
            // kept the previous FrameInfos value still sees the old contents.
            FrameInfos = FrameInfos.Add(frameInfo);
        }

        public void AddFrameInfo(ImmutableArray<FrameInfoInDocument> frameInfos)
        {
            FrameInfos = FrameInfos.AddRange(frameInfos);
        }

        /// <summary>
        /// Debug text listing the marker's document range and the frame infos joined by
        /// AggregateString.
        /// </summary>
        public override string ToString()
        {
            return $"Marker {Marker.DocumentRange}, Frames ({FrameInfos.AggregateString()})";
        }
    }
}
