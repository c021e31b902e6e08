// Stands in for the viewable-collections library's ISource: something that can be watched for values for as long as a lifetime lives.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public interface ISource<out T>
  {
    void Advise(Lifetime lifetime, Action<T> handler);
  }
}
