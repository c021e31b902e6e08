// Stands in for the worker library's check that a project file is a Razor component.
using System;
using JetBrains.ProjectModel;

namespace JetBrains.Roslyn.Host.Utils;

public static class ProjectFileRazorEx
{
  public static bool IsRazorComponent(this IProjectFile file) => file.Location.FullPath.EndsWith(".razor", StringComparison.OrdinalIgnoreCase);
}
