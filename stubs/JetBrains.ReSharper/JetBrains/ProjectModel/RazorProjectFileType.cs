// Stands in for the IDE's project file type of Razor files (.cshtml, .razor).

namespace JetBrains.ProjectModel;

public class RazorProjectFileType : ProjectFileType
{
  public static readonly RazorProjectFileType Instance = new();

  private RazorProjectFileType() : base("Razor")
  {
  }
}
