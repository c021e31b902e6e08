// Stands in for the IDE's description of a background task.

namespace JetBrains.ProjectModel.ProjectsHost.SolutionHost.Progress;

/// <summary>
/// Keeps only title and header; the IDE's builder also applies AsNonCancelable and AsIndeterminate.
/// </summary>
public sealed class BackgroundProgressBuilder
{
  public static BackgroundProgressBuilder Create() => new();

  public static BackgroundProgressBuilder FromProgressIndicator(JetBrains.Application.Progress.IProgressIndicatorModel progress) => new();

  public string? Title { get; private set; }

  public string? Header { get; private set; }

  public BackgroundProgressBuilder WithTitle(string title)
  {
    Title = title;
    return this;
  }

  public BackgroundProgressBuilder WithHeader(string header)
  {
    Header = header;
    return this;
  }

  public BackgroundProgressBuilder AsNonCancelable() => this;

  public BackgroundProgressBuilder AsIndeterminate() => this;
}
