namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A message box the frontend shows.
  /// </summary>
  public sealed class MessageBoxParams
  {
    public MessageBoxParams(string title, string message)
    {
      Title = title;
      Message = message;
    }

    public string Title { get; }
    public string Message { get; }
  }
}
