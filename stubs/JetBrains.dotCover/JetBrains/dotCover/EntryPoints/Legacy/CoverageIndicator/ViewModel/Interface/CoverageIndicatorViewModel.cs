// Stands in for the coverage engine's status indicator view model; what it shows is set by the engine, navigation is the IDE's and is only counted here.
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.EntryPoints.Legacy.CoverageIndicator.ViewModel.Interface;

[SolutionComponent]
public class CoverageIndicatorViewModel : ICoverageIndicatorViewModel
{
  public IProperty<bool> Enable { get; } = new Property<bool>("Enable", false);

  public IProperty<CoverageIndicatorState> State { get; } = new Property<CoverageIndicatorState>("State", CoverageIndicatorState.NoData);

  public IProperty<RichText> Tooltip { get; } = new Property<RichText>("Tooltip", new RichText(""));

  public int Navigations { get; private set; }

  public void NavigateToNextIssue() => Navigations++;

  public void NavigateToContinuousTestingSession() => Navigations++;
}
