// Stands in for the host platform's window management namespace, which part 015's filters panel imports without taking a type from it.
namespace JetBrains.Application.UI.WindowManagement
{
  public static class UIWindowManagementNamespace
  {
  }
}
