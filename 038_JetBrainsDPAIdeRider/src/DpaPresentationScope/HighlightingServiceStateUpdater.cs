/*
 * Copies the highlighting service's processing state into the model as a boolean while the
 * lifetime lasts. The boolean is true only when the state is Ready, and any other state gives
 * false.
 */
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.DPA.Ide.Rider.DpaPresentationScope
{
   [UsedImplicitly]
   public class HighlightingServiceStateUpdater
   {
      public HighlightingServiceStateUpdater(HighlightingService highlightingService, DpaModel model, Lifetime lifetime)
      {
         highlightingService.State.Subscribe(lifetime, state => model.IsHighlightingsReady.Value = state == ProcessingState.Ready);
      }
   }
}
