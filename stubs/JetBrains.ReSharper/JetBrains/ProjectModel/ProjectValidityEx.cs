// Stands in for the IDE's check that a project is still in an open solution: stand-in projects live as long as it.
namespace JetBrains.ProjectModel;

public static class ProjectValidityEx
{
  public static bool IsValidAndAlive(this IProject project) => true;
}
