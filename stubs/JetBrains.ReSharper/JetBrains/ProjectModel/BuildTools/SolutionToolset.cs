// Stands in for the IDE's detected toolset: the .NET install this process runs on, its dotnet executable, and its newest SDK folder as the build tool.
using System;
using System.IO;
using System.Linq;
using JetBrains.Application.Parts;
using JetBrains.Util;

namespace JetBrains.ProjectModel.BuildTools;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class SolutionToolset : ISolutionToolset
{
  private static readonly string ourDotnetRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location)!, "..", "..", ".."));

  public IBuildTool? GetBuildTool()
  {
    var sdks = Path.Combine(ourDotnetRoot, "sdk");
    var newest = Directory.Exists(sdks) ? Directory.GetDirectories(sdks).OrderBy(d => Version.TryParse(Path.GetFileName(d).Split('-')[0], out var v) ? v : new Version()).LastOrDefault() : null;
    return newest == null ? null : new BuildTool(new VirtualFileSystemPath(FileSystemPath.Parse(newest)));
  }

  public DotNetCoreToolset? GetDotNetCoreToolset()
  {
    var exe = Path.Combine(ourDotnetRoot, System.OperatingSystem.IsWindows() ? "dotnet.exe" : "dotnet");
    return File.Exists(exe) ? new DotNetCoreToolset(new DotNetCoreCli(new VirtualFileSystemPath(FileSystemPath.Parse(exe)))) : null;
  }

  private sealed record BuildTool(VirtualFileSystemPath Directory) : IBuildTool
  {
    // The MSBuild version is not known here: the default version, as callers without a build tool use.
    public Version2 Version { get; } = new();
  }
}
