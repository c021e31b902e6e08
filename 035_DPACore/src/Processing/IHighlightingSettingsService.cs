/*
 * Holds a viewable, settable bool that switches highlightings on or off.
 */
using JetBrains.Collections.Viewable;

namespace DPA.Core.Processing
{
  public interface IHighlightingSettingsService
  {
    ViewableProperty<bool> HighlightingsEnabled { get; }
  }
}
