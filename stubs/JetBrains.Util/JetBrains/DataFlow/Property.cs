// Stands in for the data-flow library's property: holds a value and tells its watchers of each change.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public class Property<T> : IProperty<T>, ISource<PropertyChangedEventArgs<T>>
{
  private readonly Signal<PropertyChangedEventArgs<T>> myChange = new();
  private T myValue;
  private bool myHasValue;

  public Property()
  {
  }

  public Property(string id) => Id = id;

  public Property(string id, T value)
  {
    Id = id;
    Value = value;
  }

  public string? Id { get; }

  public T Value
  {
    get => myValue;
    set
    {
      myValue = value;
      myHasValue = true;
      myChange.Fire(new PropertyChangedEventArgs<T>(true, value));
    }
  }

  public ISource<PropertyChangedEventArgs<T>> Change => this;

  public void Advise(Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
  {
    myChange.Advise(lifetime, handler);
    if (myHasValue) handler(new PropertyChangedEventArgs<T>(true, myValue));
  }
}
