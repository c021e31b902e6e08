// Stand-in for the platform's change of a live collection: an item added or removed.
namespace JetBrains.DataFlow
{
  public readonly struct AddRemoveEventArgs<T>
  {
    public AddRemoveEventArgs(AddRemove action, T value)
    {
      Action = action;
      Value = value;
      IsAcknowledging = false;
    }

    public AddRemoveEventArgs(AddRemove action, T value, bool isAcknowledging)
    {
      Action = action;
      Value = value;
      IsAcknowledging = isAcknowledging;
    }

    // True when a new subscriber is told of an item that was already there.
    public bool IsAcknowledging { get; }

    public AddRemove Action { get; }
    public T Value { get; }
    public bool IsAdding => Action == AddRemove.Add;
  }
}
