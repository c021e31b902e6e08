// Stands in for the host platform's help topic ids.

namespace JetBrains.Application.Help;

public static class HelpId
{
  public const string DotCoverContinuousTesting = "Continuous_Testing";
  public const string DotCoverEditor = "Coverage_Editor";
  public const string DotCover_Options_Filtering = "Coverage_Filtering";
  public const string DotCover_GeneralSettings = "Coverage_General";
}
