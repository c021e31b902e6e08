// Stand-in for the host metadata reader's framework resolver: finds framework assemblies in the running runtime's folder and its Facades.
using System.IO;
using System.Runtime.InteropServices;
using JetBrains.Util;

namespace JetBrains.Metadata.Utils
{
  public static class DotNetFrameworkGacAssemblyResolver
  {
    public static IAssemblyResolver CreateOnCurrentRuntimeGac(GacResolvePreferences preferences)
    {
      var runtimeFolder = FileSystemPath.Parse(RuntimeEnvironment.GetRuntimeDirectory());
      return new AssemblyResolverOnFolders(null, new[] { runtimeFolder.ToVirtualFileSystemPath(), (runtimeFolder / "Facades").ToVirtualFileSystemPath() }, _ => true);
    }
  }
}
