namespace JetBrains.Rider.Model
{
  /// <summary>The Roslyn worker's icon in the status bar, with its tooltip.</summary>
  public sealed record RoslynStatusIcon(RoslynWorkerStatus Status, string Text);
}
