// Stands in for the host platform's data contexts: the data rules registered for a lifetime.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Application.DataContext;

public class DataContexts
{
  private readonly List<IDataRule> myRules = new();

  public IReadOnlyList<IDataRule> Rules => myRules;

  public void RegisterDataRule(Lifetime lifetime, IDataRule rule)
  {
    lock (myRules) myRules.Add(rule);
    lifetime.OnTermination(() =>
    {
      lock (myRules) myRules.Remove(rule);
    });
  }
}
