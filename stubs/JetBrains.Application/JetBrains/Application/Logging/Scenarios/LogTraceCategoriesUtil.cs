// Stands in for the host platform's trace categories of logging: the stand-in loggers go by their listener's level
// alone, so turning a category on changes nothing here.
using JetBrains.Lifetimes;

namespace JetBrains.Application.Logging.Scenarios;

public static class LogTraceCategoriesUtil
{
  public static void EnableTraceCategories(Lifetime lifetime, string[] categories)
  {
  }
}
