// Stands in for the IDE's item of a project (a file or folder).
using JetBrains.Util;

namespace JetBrains.ProjectModel;

public interface IProjectItem
{
  VirtualFileSystemPath Location { get; }

  IProject? GetProject();
}
