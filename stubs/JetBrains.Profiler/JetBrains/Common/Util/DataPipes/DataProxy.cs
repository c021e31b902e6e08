// Stands in for the profiler libraries' swappable data pipe: subscribers follow whichever source is set.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public class DataProxy<T> : IDataProxy<T>
{
  private readonly DataController<IDataProvider<T>> mySource = new();

  public IDataProvider<T> Source
  {
    get => mySource.Value;
    set => mySource.Value = value;
  }

  // Each source gets a subscription that ends when the next source is set.
  public void Subscribe(Lifetime lifetime, Action<T> handler)
  {
    var sources = new SequentialLifetimes(lifetime);
    mySource.Subscribe(lifetime, source =>
    {
      var sourceLifetime = sources.Next();
      source?.Subscribe(sourceLifetime, handler);
    });
  }
}
