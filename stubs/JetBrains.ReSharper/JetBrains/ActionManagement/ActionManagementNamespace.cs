// Stands in for the IDE's action-management namespace, which part 015 imports without taking a type from it.
namespace JetBrains.ActionManagement
{
  public static class ActionManagementNamespace
  {
  }
}
