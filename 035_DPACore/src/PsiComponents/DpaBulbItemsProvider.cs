/*
 * Builds the bulb menu for DPA highlightings in two steps. PreExecute finds the highlighter keyed
 * "DpaHighlighting" under the caret and stores its FrameInfosHighlighting in a Data object.
 * CollectActions then receives that object back and adds the suppress actions, the memory, SQL and
 * ASP "show related issues" actions where each applies, and the highlighting on/off toggle.
 * CollectSyncResults adds nothing, so every item comes from CollectActions.
 */
using System.Linq;
using DPA.Core.Presentation.Impl.Highlightings;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.BulbMenu.Items;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.ReSharper.Intentions.Bulbs;
using JetBrains.ReSharper.Intentions.Extensibility;
using JetBrains.ReSharper.Psi;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace DPA.Core.PsiComponents
{
    [SolutionComponent((Instantiation)16)]
    public class DpaBulbItemsProvider : IBulbItemsProvider, IComponentWithAscIntPriority
    {
        private readonly IDocumentMarkupManager myDocumentMarkupManager;
        private readonly ISolution mySolution;

        public DpaBulbItemsProvider(IDocumentMarkupManager documentMarkupManager, ISolution solution)
        {
            myDocumentMarkupManager = documentMarkupManager;
            mySolution = solution;
        }

        public int Priority => 3;

        public object PreExecute(ITextControl textControl, Lifetime lifetime)
        {
            var document = textControl.Document;
            // Returning null here makes CollectActions add nothing, because it only proceeds when
            // it receives a Data instance. As a result, documents with read-only regions get no
            // DPA bulb items.
            if (document.ContainsReadOnlyRegions())
            {
                return null;
            }

            var offset = textControl.Caret.Offset();
            // An offset of -1 is treated as having no caret position and gives the same null
            // result as above.
            if (offset == -1)
            {
                return null;
            }

            var markupModel = myDocumentMarkupManager.GetMarkupModel(document);
            var highlighters = markupModel.GetHighlightersOver(new TextRange(offset));
            var data = new Data();
            foreach (var highlighter in highlighters)
            {
                // Highlighters carrying other highlighting types are skipped. Both gutter and
                // inline DPA highlighters pass this check, because the gutter type derives from
                // FrameInfosHighlighting.
                var highlighting = highlighter.GetHighlighting<FrameInfosHighlighting>();
                if (highlighting == null)
                {
                    continue;
                }
        
                // Only the "DpaHighlighting" key is recorded; "DpaGutter" matches but stores
                // nothing. If several DpaHighlighting highlighters cover the caret, the last one
                // enumerated overwrites the earlier ones.
                switch (highlighter.Key)
                {
                    case "DpaGutter":
                        break;
                    case "DpaHighlighting":
                        data.CollectingHighlighter = highlighting;
                        break;
                }
            }
            return data;
        }

        public void CollectActions(
            IntentionsBulbItems intentionsBulbItems, BulbItemsCache bulbItemsCache, ITextControl textControl,
            Lifetime caretPositionLifetime, IPsiSourceFile psiSourceFile, object preExecuteData)
        {
            // Anything other than a Data instance, including the null from PreExecute's early
            // exits, produces no items.
            if (preExecuteData is not Data data)
            {
                return;
            }

            if (data.CollectingHighlighter != null)
            {
                var highlighting = data.CollectingHighlighter;
                // The suppress actions come from the highlighting's own generator and are
                // converted to menu items bound to this solution and text control.
                intentionsBulbItems.AddItems(highlighting.ActionsGenerator.Generate(highlighting)
                    .Select(a => a.ToBulbMenuItem(mySolution, textControl)));
                // Each "show related" factory returns null when its issue types are absent or the
                // marker is invalid, so only the applicable categories appear.
                var showRelatedMemoryIssuesAction = ShowRelatedMemoryIssues.GetIntentionAction(highlighting);
                if (showRelatedMemoryIssuesAction is not null)
                {
                    intentionsBulbItems.AddItem(showRelatedMemoryIssuesAction.ToBulbMenuItem(mySolution, textControl));
                }

                var showRelatedSqlIssuesAction = ShowRelatedSqlIssues.GetIntentionAction(highlighting);
                if (showRelatedSqlIssuesAction is not null)
                {
                    intentionsBulbItems.AddItem(showRelatedSqlIssuesAction.ToBulbMenuItem(mySolution, textControl));
                }

                var showRelatedAspIssuesAction = ShowRelatedAspIssues.GetIntentionAction(highlighting);
                if (showRelatedAspIssuesAction is not null)
                {
                    intentionsBulbItems.AddItem(showRelatedAspIssuesAction.ToBulbMenuItem(mySolution, textControl));
                }
                // The toggle is added for every DPA highlighting, since its GetIntentionAction
                // never returns null.
                intentionsBulbItems.AddItem(
                    TurnHighlightingsOff.GetIntentionAction(highlighting).ToBulbMenuItem(mySolution, textControl));
            }
        }

        public void CollectSyncResults(
            object preExecuteData, IntentionsBulbItems intentionsBulbItems, ITextControl textControl)
        {
        }

        /// <summary>
        /// Carries state from PreExecute to CollectActions through the untyped preExecuteData
        /// argument; only CollectingHighlighter is read back.
        /// </summary>
        private class Data
        {
            public FrameInfosHighlighting CollectingHighlighter = null;
            public FrameInfosGutterHighlighting DisablingHighlighter = null;
        }
    }
}
