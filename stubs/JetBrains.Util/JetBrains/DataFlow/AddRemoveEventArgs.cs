// Stand-in for the platform's change of a live collection: an item added or removed.
namespace JetBrains.DataFlow
{
  public readonly struct AddRemoveEventArgs<T>
  {
    public AddRemoveEventArgs(AddRemove action, T value)
    {
      Action = action;
      Value = value;
    }

    public AddRemove Action { get; }
    public T Value { get; }
    public bool IsAdding => Action == AddRemove.Add;
  }
}
