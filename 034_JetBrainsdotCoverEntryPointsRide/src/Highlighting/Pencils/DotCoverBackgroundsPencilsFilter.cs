/*
 * A pencil filter that maps the background coverage toggle onto the shared pair of an enabled flag
 * and a highlighting mode. FromHighlightingSettings derives the toggle from the stored pair.
 * ToHighlightingSettings computes the new pair when the toggle changes, starting from the current
 * stored values so the marker part is kept.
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

  internal class DotCoverBackgroundsPencilsFilter : DotCoverPencilsFilterBase
  {
    public DotCoverBackgroundsPencilsFilter
    (
        Lifetime lifetime,
      [NotNull] IProperty<bool> isVisibleProperty,
            ISettingsStore settingsStore,
        ISimpleSignal tryToSetValue
    )
      : base(lifetime, "dotCoverBackgroundsFilterId", Strings.Pencil_Background, isVisibleProperty, true, settingsStore, tryToSetValue)
    {

    }

    protected override bool FromHighlightingSettings(bool highlightingEnable, HighlightingMode highlightingMode)
    {
      // On when highlighting is enabled in any mode that paints full lines.
      return highlightingEnable && highlightingMode != HighlightingMode.OnlyMarkers;
    }

    protected override (bool, HighlightingMode) ToHighlightingSettings(bool value, IContextBoundSettingsStore oldValuesSource)
    {
      var (highlightingEnable, highlightingMode) = GetHighlightingValue(oldValuesSource);

      if (value)
      {
        // For example, enabled with OnlyMarkers becomes MarkersAndFullLine; modes that already
        // paint lines stay as they are.
        if (highlightingEnable)
          return (true, highlightingMode == HighlightingMode.OnlyMarkers ? HighlightingMode.MarkersAndFullLine : highlightingMode);

        // Turning on from fully off shows backgrounds only.
        return (true, HighlightingMode.OnlyFullLine);
      }

      // Already off, so nothing changes.
      if (!highlightingEnable)
        return (false, highlightingMode);

      switch (highlightingMode)
      {
        // Turning off the only visible part disables highlighting and keeps the stored mode.
        case HighlightingMode.OnlyFullLine:
          return (false, highlightingMode);
        case HighlightingMode.MarkersAndFullLine:
          // Dropping backgrounds from both parts leaves markers only.
          return (true, HighlightingMode.OnlyMarkers);
        default:
          return (true, highlightingMode);
      }
    }
  }
}
