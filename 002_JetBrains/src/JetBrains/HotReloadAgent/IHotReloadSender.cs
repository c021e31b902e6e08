using JetBrains.Rider.Model.HotReloadAgentModel;

namespace JetBrains.HotReloadAgent
{
  /// <summary>
  /// Sends a message for the IDE to show.
  /// </summary>
  public interface IHotReloadSender
  {
    void Message(RdHotReloadMessage message);
  }
}
