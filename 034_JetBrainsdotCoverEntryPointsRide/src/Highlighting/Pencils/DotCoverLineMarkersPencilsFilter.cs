/*
 * A pencil filter that maps the gutter marker toggle onto the shared pair of an enabled flag and a
 * highlighting mode, mirroring the background filter. FromHighlightingSettings derives the toggle
 * from the stored pair. ToHighlightingSettings computes the new pair when the toggle changes,
 * starting from the current stored values so the full-line part is kept.
 */
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Resources;
using JetBrains.Lifetimes;


namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Pencils
{
  using HighlightingMode = HighlightingMode;

  internal class DotCoverLineMarkersPencilsFilter : DotCoverPencilsFilterBase
  {
    public DotCoverLineMarkersPencilsFilter
    (
        Lifetime lifetime,
      [NotNull] IProperty<bool> isVisibleProperty,
            ISettingsStore settingsStore,
        ISimpleSignal tryToSetValue
    )
      : base(lifetime, "dotCoverLineMarkersFilterId", Strings.Pencil_GutterMarkers, isVisibleProperty, true, settingsStore, tryToSetValue)
    {

    }

    protected override bool FromHighlightingSettings(bool highlightingEnable, HighlightingMode highlightingMode)
    {
      // On when highlighting is enabled in any mode that shows markers.
      return highlightingEnable && highlightingMode != HighlightingMode.OnlyFullLine;
    }

    protected override (bool, HighlightingMode) ToHighlightingSettings(bool value, IContextBoundSettingsStore oldValuesSource)
    {
      var (highlightingEnable, highlightingMode) = GetHighlightingValue(oldValuesSource);


      if (value)
      {
        // For example, enabled with OnlyFullLine becomes MarkersAndFullLine; modes that already
        // show markers stay as they are.
        if (highlightingEnable)
          return (true, highlightingMode == HighlightingMode.OnlyFullLine ? HighlightingMode.MarkersAndFullLine : highlightingMode);

        // Turning on from fully off shows markers only.
        return (true, HighlightingMode.OnlyMarkers);
      }

      // Already off, so nothing changes.
      if (!highlightingEnable)
        return (false, highlightingMode);

      switch (highlightingMode)
      {
        // Turning off the only visible part disables highlighting and keeps the stored mode.
        case HighlightingMode.OnlyMarkers:
          return (false, highlightingMode);
        case HighlightingMode.MarkersAndFullLine:
          // Dropping markers from both parts leaves full-line backgrounds only.
          return (true, HighlightingMode.OnlyFullLine);
        default:
          return (true, highlightingMode);
      }
    }
  }
}
