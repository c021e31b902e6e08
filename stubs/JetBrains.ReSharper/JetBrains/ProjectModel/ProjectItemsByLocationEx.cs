// Stands in for the IDE's lookup of a solution's project items by their file.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.Util;

namespace JetBrains.ProjectModel;

public static class ProjectItemsByLocationEx
{
  public static IEnumerable<IProjectItem> FindProjectItemsByLocation(this ISolution solution, VirtualFileSystemPath location) =>
    ((ComponentContainer)solution).GetComponents<IProjectItem>().Where(item => Equals(item.Location, location));
}
