// Holds the namespace JetBrains.dotCover.Model.Interface, which the entry points import without taking a type from it.
namespace JetBrains.dotCover.Model.Interface
{
  public static class ModelInterfaceNamespace
  {
  }
}
