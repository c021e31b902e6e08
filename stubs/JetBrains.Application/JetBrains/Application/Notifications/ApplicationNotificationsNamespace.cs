// Stands in for the host platform's notifications namespace, which part 015 imports without taking a type from it.
namespace JetBrains.Application.Notifications
{
  public static class ApplicationNotificationsNamespace
  {
  }
}
