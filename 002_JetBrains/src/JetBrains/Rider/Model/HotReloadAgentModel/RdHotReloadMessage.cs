namespace JetBrains.Rider.Model.HotReloadAgentModel
{
  /// <summary>
  /// A message the agent asks the IDE to show.
  /// </summary>
  public class RdHotReloadMessage
  {
    public RdHotReloadMessage(RdHotReloadMessageLevel level, string title, string details)
    {
      Level = level;
      Title = title;
      Details = details;
    }

    public RdHotReloadMessageLevel Level { get; }

    public string Title { get; }

    public string Details { get; }
  }
}
