/*
 * Names an event and offers a Detach action.
 */
namespace DPA.Core.Session
{
  public interface IDetacher
  {
    string EventName { get; }
    void Detach();
  }
}
