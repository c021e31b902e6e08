/*
 * Bulb action that flips the global DPA highlightings setting held by the highlighting's settings
 * service. Its text reads the current value, offering to disable highlightings when they are on
 * and to enable them when they are off, and it is always available.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.resources.DpaCore.ThemedIcons;
using JetBrains.Application.Progress;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Bulbs;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.ReSharper.Feature.Services.QuickFixes;
using JetBrains.TextControl;
using JetBrains.Util;

namespace DPA.Core.PsiComponents
{
    public class TurnHighlightingsOff : QuickFixBase, IReadOnlyBulbAction
    {
        private readonly FrameInfosHighlighting myFrameInfosHighlighting;

        public TurnHighlightingsOff(FrameInfosHighlighting frameInfosHighlighting)
        {
            myFrameInfosHighlighting = frameInfosHighlighting;
        }

        public override string Text => myFrameInfosHighlighting.HighlightingSettingsService.HighlightingsEnabled.Value
            ? Resources.Strings.DisableHighlightingsActionText
            : Resources.Strings.EnableHighlightingsActionText;

        protected override Action<ITextControl> ExecutePsiTransaction(ISolution solution, IProgressIndicator progress)
        {
            return _ =>
            {
                // The read-then-write toggle sits inside the returned delegate, so the value is
                // inverted at execution time, not when the menu was built.
                myFrameInfosHighlighting.HighlightingSettingsService.HighlightingsEnabled.Value =
                    !myFrameInfosHighlighting.HighlightingSettingsService.HighlightingsEnabled.Value;
            };
        }

        public override bool IsAvailable(IUserDataHolder cache)
        {
            return true;
        }

        public override IEnumerable<IntentionAction> CreateBulbItems()
        {
            // As a standalone quick fix it sits under the second anchor with the highlighting
            // icon, whereas GetIntentionAction places it under the root anchor.
            return this.ToQuickFixIntentions(DpaQuickFixAnchors.SecondAnchor, DpaCoreThemedIcons.Highlighting.Id);
        }

        public static IntentionAction GetIntentionAction(FrameInfosHighlighting frameInfosHighlighting)
        {
            // Never returns null, so the bulb provider adds it without a check.
            return new IntentionAction(new TurnHighlightingsOff(frameInfosHighlighting),
                DpaCoreThemedIcons.Highlighting.Id, DpaQuickFixAnchors.RootAnchor);
        }

        public bool IsReadOnly => true;
    }
}
