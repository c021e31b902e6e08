/*
 * Told the label of an object ID once it is removed.
 */
namespace Mono.Debugging.Client.ObjectId
{
  public interface IObjectIdListener
  {
    void OnObjectIdRemoved(string label);
  }
}
