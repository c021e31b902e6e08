// Stands in for the viewable-collections library's map change: what happened under which key.
namespace JetBrains.Collections.Viewable
{
  public readonly struct MapEvent<TK, TV>
  {
    public MapEvent(AddUpdateRemove kind, TK key, TV oldValue, TV newValue)
    {
      Kind = kind;
      Key = key;
      OldValue = oldValue;
      NewValue = newValue;
    }

    public AddUpdateRemove Kind { get; }

    public TK Key { get; }

    public TV OldValue { get; }

    public TV NewValue { get; }

    public override string ToString() => $"{Kind} [{Key}] {OldValue} -> {NewValue}";
  }
}
