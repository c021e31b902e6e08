// Stands in for the viewable-collections library's change kinds of a list or map.
namespace JetBrains.Collections.Viewable
{
  public enum AddUpdateRemove
  {
    Add,
    Update,
    Remove
  }
}
