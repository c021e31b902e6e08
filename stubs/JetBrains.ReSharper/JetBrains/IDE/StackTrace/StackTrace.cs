// Stands in for the IDE's resolution of stack trace paths to the solution's files; with no solution open, none is found.
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.StackTraces;

namespace JetBrains.IDE.StackTrace;

public static class StackTrace
{
  public static class StackTracePathResolver
  {
    public static IProjectFile TryResolveProjectFile(StackTracePathResolverCache cache, string path, string name) => null;
  }
}
