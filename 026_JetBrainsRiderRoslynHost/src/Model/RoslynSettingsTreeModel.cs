namespace JetBrains.Rider.Model
{
  /// <summary>The Roslyn settings page's tree of diagnostics and refactorings and the selected one's description.</summary>
  public sealed class RoslynSettingsTreeModel : UIAutomation.BeControl
  {
    public JetBrains.Collections.Viewable.ViewableList<RoslynInspectionInSettings> Inspections { get; } = new();

    public JetBrains.Collections.Viewable.IViewableProperty<string> DescriptionText { get; } = new JetBrains.Collections.Viewable.ViewableProperty<string>();
  }
}
