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

  /// <summary>A context holding the rules' values, for as long as the lifetime lasts.</summary>
  public IDataContext CreateWithDataRules(Lifetime lifetime, IList<IDataRule> rules)
  {
    var context = new DictionaryDataContext();
    foreach (var rule in rules) rule.AddTo(context);
    return context;
  }
}
