namespace JetBrains.Rider.Model
{
  /// <summary>A row of the Roslyn settings page: a diagnostic or refactoring with its severity control.</summary>
  public sealed class RoslynInspectionInSettings : UIAutomation.BeControl
  {
    public RoslynInspectionInSettings(string title, string category, UIAutomation.Severity severity)
    {
      Title = title;
      Category = category;
      Severity = severity;
    }

    public string Title { get; }

    public string Category { get; }

    public UIAutomation.Severity Severity { get; }

    public JetBrains.Collections.Viewable.IViewableProperty<bool> IsSelected { get; } = new JetBrains.Collections.Viewable.ViewableProperty<bool>(false);
  }
}
