// Stands in for the host's list of the ETW collector's files (controller and collector executables).
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.Etw
{
  public static class EtwFiles
  {
    public enum Marker { CONTROLLER, COLLECTOR }

    /// <summary>The collector ships no files here.</summary>
    public static IReadOnlyList<(FileSystemPath dir, RelativePath relativePath, Marker marker)> GetDpaFiles(JetRuntimeId processRuntimeId, JetRuntimeId osRuntimeId) =>
      new (FileSystemPath, RelativePath, Marker)[0];
  }
}
