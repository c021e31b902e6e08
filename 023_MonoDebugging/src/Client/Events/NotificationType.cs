/*
 * Severity of a message the session shows the user.
 */
namespace Mono.Debugging.Client.Events
{
  public enum NotificationType
  {
    Info,
    Warning,
    Error
  }
}
