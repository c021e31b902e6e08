// Stands in for the platform's assembly location helper.
using System.Reflection;

namespace JetBrains.Util;

public static class AssemblyPathEx
{
  public static FileSystemPath GetPath(this Assembly assembly) => FileSystemPath.Parse(assembly.Location);
}
