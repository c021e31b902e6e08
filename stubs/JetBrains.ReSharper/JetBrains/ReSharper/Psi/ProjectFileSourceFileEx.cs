// Stands in for the IDE's source file of a project file: a stand-in project file with a syntax tree is its own source file.
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Psi;

public static class ProjectFileSourceFileEx
{
  public static IPsiSourceFile? ToSourceFile(this IProjectFile projectFile) => projectFile as IPsiSourceFile;
}
