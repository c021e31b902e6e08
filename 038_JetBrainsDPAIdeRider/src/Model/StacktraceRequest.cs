namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A stack trace the frontend shows in its stack trace view.
  /// </summary>
  public sealed class StacktraceRequest
  {
    public StacktraceRequest(string title, string stacktrace)
    {
      Title = title;
      Stacktrace = stacktrace;
    }

    public string Title { get; }
    public string Stacktrace { get; }
  }
}
