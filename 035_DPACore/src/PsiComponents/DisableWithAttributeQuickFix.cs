/*
 * Adapts a frame-info highlighting into a quick fix. Its bulb items come straight from the
 * highlighting's suppress-actions generator, and it is offered only while the highlighting's range
 * marker is still valid.
 */
using System.Collections.Generic;
using DPA.Core.Presentation.Impl.Highlightings;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.ReSharper.Feature.Services.QuickFixes;
using JetBrains.Util;

namespace DPA.Core.PsiComponents 
{
    public class DisableWithAttributeQuickFix : IQuickFix
    {
        private readonly FrameInfosHighlighting myFrameInfosHighlighting;

        public DisableWithAttributeQuickFix(FrameInfosHighlighting frameInfosHighlighting)
        {
            myFrameInfosHighlighting = frameInfosHighlighting;
        }

        public IEnumerable<IntentionAction> CreateBulbItems()
        {
            return myFrameInfosHighlighting.ActionsGenerator.Generate(myFrameInfosHighlighting);
        }

        public bool IsAvailable(IUserDataHolder cache)
        {
            // The cache argument is not read; availability depends only on the marker.
            return myFrameInfosHighlighting.Marker.IsValid;
        }
    }
}
