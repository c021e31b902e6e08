// Stands in for the host platform's help topics of the options.

namespace JetBrains.Application.Help;

public static class HelpIdTopics
{
  public static class Options
  {
    public static class Explore
    {
      public static class Testing
      {
        public const string PageId = "Testing";
      }
    }
  }
}
