// Stands in for the data-flow library's live dictionary whose subscribers see entries added and removed.
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public class DictionaryEvents<TKey, TValue> : Dictionary<TKey, TValue> where TKey : notnull
{
  private readonly JetBrains.Collections.Viewable.Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> myChanges = new();

  public DictionaryEvents(string id) => Id = id;

  public string Id { get; }

  public bool SuppressItemErrors { get; set; }

  public ISource<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove => myChanges;

  public new void Add(TKey key, TValue value)
  {
    base.Add(key, value);
    myChanges.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Add, new(key, value)));
  }
}
