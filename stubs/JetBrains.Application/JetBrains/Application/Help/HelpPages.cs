// Stands in for the host platform's help topics of the analyses it documents.
namespace JetBrains.Application.Help;

public static class HelpPages
{
  public static readonly HelpId AnalyzeAllocationPage = "Analyze_Memory_Allocation";
}
