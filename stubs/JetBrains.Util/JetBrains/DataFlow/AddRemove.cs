// Stand-in for the platform's kind of change of a live collection.
namespace JetBrains.DataFlow
{
  public enum AddRemove
  {
    Add,
    Remove
  }
}
