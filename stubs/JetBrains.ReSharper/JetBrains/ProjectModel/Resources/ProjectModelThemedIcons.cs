// Stands in for the IDE's project model icons.
using JetBrains.UI.Icons;

namespace JetBrains.ProjectModel.Resources;

/// <summary>
/// Each id holds only its class name; the IDE's icons carry images.
/// </summary>
public static class ProjectModelThemedIcons
{
  public sealed class SolutionFolder { public static readonly IconId Id = new(nameof(SolutionFolder)); }

  public sealed class Project { public static readonly IconId Id = new(nameof(Project)); }

  public sealed class Assembly { public static readonly IconId Id = new(nameof(Assembly)); }

  public sealed class Unknown { public static readonly IconId Id = new(nameof(Unknown)); }
}
