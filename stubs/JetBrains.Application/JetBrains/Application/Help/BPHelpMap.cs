// Stands in for the host platform's help topics of the IDE's own tool windows.
namespace JetBrains.Application.Help;

public static class BPHelpMap
{
  public static readonly HelpId IssueExplorerAndReport = "Issue_Explorer_And_Report";
}
