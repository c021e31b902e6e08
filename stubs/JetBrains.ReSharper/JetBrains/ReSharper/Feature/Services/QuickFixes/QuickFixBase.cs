// Stands in for the IDE's base of a quick fix that is its own bulb action: running it runs its change, then what the change hands back on the editor.
using System;
using System.Collections.Generic;
using JetBrains.Application.Progress;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Bulbs;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.TextControl;
using JetBrains.Util;

namespace JetBrains.ReSharper.Feature.Services.QuickFixes;

public abstract class QuickFixBase : IQuickFix, IBulbAction
{
  public abstract string Text { get; }

  public abstract bool IsAvailable(IUserDataHolder cache);

  public virtual IEnumerable<IntentionAction> CreateBulbItems() => this.ToQuickFixIntentions(IntentionsAnchors.QuickFixesAnchor);

  public void Execute(ISolution solution, ITextControl textControl) => ExecutePsiTransaction(solution, null!)?.Invoke(textControl);

  protected abstract Action<ITextControl>? ExecutePsiTransaction(ISolution solution, IProgressIndicator progress);
}
