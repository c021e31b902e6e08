// Stands in for the coverage engine's switch of coverage highlighting in all documents: the editor setting that the pencil filters turn on and off.
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.Model.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;

[SolutionComponent]
public class GlobalHighlightingState : IGlobalHighlightingState
{
  public GlobalHighlightingState(Lifetime lifetime, ISettingsStore settingsStore) =>
    HighlightingEnabled = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide)
      .GetValueProperty<EditorSettingsKey, bool>(lifetime, EditorSettingsKey.HighlightingEnabledExpression);

  public IProperty<bool> HighlightingEnabled { get; }
}
