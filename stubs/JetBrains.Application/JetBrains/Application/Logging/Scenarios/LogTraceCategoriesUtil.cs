// Stands in for the host platform's trace categories of logging: the categories turned on, each while its lifetime lives.
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Logging.Scenarios;

public static class LogTraceCategoriesUtil
{
  private static readonly List<string> ourEnabledCategories = new();

  public static IReadOnlyList<string> EnabledCategories
  {
    get { lock (ourEnabledCategories) return ourEnabledCategories.ToArray(); }
  }

  public static void EnableTraceCategories(Lifetime lifetime, string[] categories)
  {
    lock (ourEnabledCategories) ourEnabledCategories.AddRange(categories);
    lifetime.OnTermination(() =>
    {
      lock (ourEnabledCategories)
        foreach (var category in categories) ourEnabledCategories.Remove(category);
    });
  }
}
