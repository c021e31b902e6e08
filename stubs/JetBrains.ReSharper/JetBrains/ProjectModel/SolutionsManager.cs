// Stands in for the IDE's holder of the open solution.
namespace JetBrains.ProjectModel;

public class SolutionsManager
{
  public ISolution? Solution { get; set; }
}
