// Stands in for the host platform's rules that put values into a user action's context.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Application.DataContext;

public static class DataRules
{
  public static IList<IDataRule> AddRule<T>(string name, DataConstant<T> constant, Func<IDataContext, T> value) where T : class =>
    new IDataRule[] { new Rule<T>(name, constant, value) };

  public static IList<IDataRule> AddRule<T>(string name, DataConstant<T> constant, T value) where T : class => AddRule(name, constant, _ => value);

  public static IEnumerable<IDataRule> AddRule<T>(this IEnumerable<IDataRule> rules, string name, DataConstant<T> constant, Func<IDataContext, T> value)
    where T : class => rules.Concat(AddRule(name, constant, value)).ToList();

  private sealed class Rule<T> : IDataRule where T : class
  {
    private readonly DataConstant<T> myConstant;
    private readonly Func<IDataContext, T> myValue;

    public Rule(string name, DataConstant<T> constant, Func<IDataContext, T> value)
    {
      Name = name;
      myConstant = constant;
      myValue = value;
    }

    public string Name { get; }

    public void AddTo(DictionaryDataContext context)
    {
      if (myValue(context) is { } value) context.With(myConstant, value);
    }
  }
}
