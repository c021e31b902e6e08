// Stands in for the viewable-collections library's WriteOnceProperty: a watched value that may be set only once.
using System;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class WriteOnceProperty<T> : IViewableProperty<T>
  {
    private readonly ViewableProperty<T> myProperty = new ViewableProperty<T>();

    public Maybe<T> Maybe => myProperty.Maybe;

    public ISource<T> Change => myProperty.Change;

    public T Value
    {
      get => myProperty.Value;
      set
      {
        if (myProperty.HasValue) throw new InvalidOperationException("The value is already set");
        myProperty.Value = value;
      }
    }

    public void Advise(Lifetime lifetime, Action<T> handler) => myProperty.Advise(lifetime, handler);
  }
}
