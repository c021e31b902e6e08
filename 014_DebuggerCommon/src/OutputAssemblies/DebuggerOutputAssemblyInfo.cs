using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Utils;
using JetBrains.Util;

namespace Debugger.Common.OutputAssemblies
{
  public readonly struct DebuggerOutputAssemblyInfo
  {
    public Guid? Mvid { get; }

    [NotNull]
    public AssemblyNameInfo AssemblyNameInfo { get; }

    [NotNull]
    public FileSystemPath ProjectDirectory { get; }

    [NotNull]
    public FileSystemPath ProjectLocation { get; }

    [NotNull]
    public FileSystemPath AssemblyLocation { get; }

    public PathMap PathMap { get; }

    public DebuggerOutputAssemblyInfo(Guid? mvid, [NotNull] AssemblyNameInfo assemblyNameInfo, [NotNull] string projectLocation, [NotNull] string assemblyLocation, in PathMap pathMap)
      : this(mvid, assemblyNameInfo, FileSystemPath.Parse(projectLocation), FileSystemPath.Parse(assemblyLocation), in pathMap)
    {
    }

    public DebuggerOutputAssemblyInfo(Guid? mvid, [NotNull] AssemblyNameInfo assemblyNameInfo, [NotNull] FileSystemPath projectLocation, [NotNull] FileSystemPath assemblyLocation, in PathMap pathMap)
    {
      Mvid = mvid;
      AssemblyNameInfo = assemblyNameInfo;
      ProjectLocation = projectLocation;
      ProjectDirectory = projectLocation.Parent;
      AssemblyLocation = assemblyLocation;
      PathMap = pathMap;
    }

    public override string ToString()
    {
      return $"{nameof(AssemblyNameInfo)}: {AssemblyNameInfo}, {nameof(ProjectLocation)}: {ProjectLocation}, {nameof(AssemblyLocation)}: {AssemblyLocation}, {nameof(PathMap)}: {PathMap}";
    }
  }
}
