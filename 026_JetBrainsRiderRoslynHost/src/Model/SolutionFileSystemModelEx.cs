using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

public static class SolutionFileSystemModelEx
{
  /// <summary>The extension named "fileSystemModel" on both sides; repeated calls return the same instance.</summary>
  public static FileSystemModel GetFileSystemModel(this Solution solution) =>
    solution.GetOrCreateExtension("fileSystemModel", () => new ReflectionSerializersFacade().Activator.Activate<FileSystemModel>());

  /// <summary>The extension named "riderSolutionLifecycle" on both sides.</summary>
  public static RiderSolutionLifecycle GetRiderSolutionLifecycle(this Solution solution) =>
    solution.GetOrCreateExtension("riderSolutionLifecycle", () => new ReflectionSerializersFacade().Activator.Activate<RiderSolutionLifecycle>());
}
