// Stands in for the platform's generic controls namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Application.UI.Controls.Generic
{
  public static class ControlsGenericNamespace
  {
  }
}
