// Stands in for the IDE's project in a solution.
using System;
using JetBrains.Util;

namespace JetBrains.ProjectModel;

public interface IProject
{
  string Name { get; }

  Guid Guid { get; }

  VirtualFileSystemPath? ProjectFileLocation { get; }
}
