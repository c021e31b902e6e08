// Stands in for the IDE's project helpers: every stand-in project is one the user sees.
namespace JetBrains.ProjectModel;

public static class ProjectUtil
{
  public static bool IsProjectFromUserView(IProject project) => true;
}
