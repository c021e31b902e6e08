/*
 * Links the highlighting-enabled setting from the settings service to the model's
 * HighlightigsEnabled property through BindRd, for as long as the given lifetime lasts.
 */
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaPresentationScope
{
   public class HighlightingsSettingsSubscription
   {
      public HighlightingsSettingsSubscription([NotNull] IHighlightingSettingsService highlightingSettingsService, DpaModel model, Lifetime lifetime)
      {
         highlightingSettingsService.HighlightingsEnabled.BindRd(lifetime, model.HighlightigsEnabled);
      }
   }
}
