namespace JetBrains.Rider.Model.UIAutomation
{
  /// <summary>
  /// The part of an issue's details view the frontend scrolls to.
  /// </summary>
  public enum IssueDetailsScrollTo
  {
    Issue,
    StackTrace,
    End,
    Other
  }
}
