// Stands in for the viewable-collections library's ViewableProperty: holds a value and fires its changes.
using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class ViewableProperty<T> : IViewableProperty<T>
  {
    private readonly Signal<T> myChange = new Signal<T>();
    private T myValue;

    public ViewableProperty()
    {
    }

    public ViewableProperty(T value)
    {
      myValue = value;
      HasValue = true;
    }

    public bool HasValue { get; private set; }

    public Maybe<T> Maybe => HasValue ? new Maybe<T>(myValue) : Maybe<T>.None;

    public ISource<T> Change => myChange;

    public T Value
    {
      get
      {
        if (!HasValue) throw new InvalidOperationException("Property has no value yet");
        return myValue;
      }
      set
      {
        if (HasValue && EqualityComparer<T>.Default.Equals(myValue, value)) return;
        myValue = value;
        HasValue = true;
        myChange.Fire(value);
      }
    }

    public void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (lifetime.IsNotAlive) return;
      myChange.Advise(lifetime, handler);
      if (HasValue) handler(myValue);
    }
  }
}
