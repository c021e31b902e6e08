// Stands in for the IDE's provider of bulb menu items for the caret's place in an editor.
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Intentions.Bulbs;
using JetBrains.ReSharper.Psi;
using JetBrains.TextControl;

namespace JetBrains.ReSharper.Intentions.Extensibility;

public interface IBulbItemsProvider
{
  object PreExecute(ITextControl textControl, Lifetime lifetime);

  void CollectActions(IntentionsBulbItems intentionsBulbItems, BulbItemsCache bulbItemsCache, ITextControl textControl,
    Lifetime caretPositionLifetime, IPsiSourceFile psiSourceFile, object preExecuteData);

  void CollectSyncResults(object preExecuteData, IntentionsBulbItems intentionsBulbItems, ITextControl textControl);
}
