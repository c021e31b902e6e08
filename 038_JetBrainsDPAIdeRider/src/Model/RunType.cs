namespace JetBrains.Rider.Model
{
  /// <summary>
  /// How the frontend started the program a DPA run was for: a plain start or a profiling run.
  /// </summary>
  public enum RunType
  {
    Start,
    Profiling
  }
}
