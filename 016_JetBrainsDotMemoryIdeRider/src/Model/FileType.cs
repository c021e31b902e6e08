namespace JetBrains.Rider.Model
{
  /// <summary>The kind of file a file dialog of the profiler process asks for.</summary>
  public enum FileType
  {
    Workspace
  }
}
