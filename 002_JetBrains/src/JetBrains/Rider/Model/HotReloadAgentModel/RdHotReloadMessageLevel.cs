/*
 * Severity of a message the agent sends for the IDE to show.
 */
namespace JetBrains.Rider.Model.HotReloadAgentModel
{
  public enum RdHotReloadMessageLevel
  {
    Info,
    Warning,
    Error
  }
}
