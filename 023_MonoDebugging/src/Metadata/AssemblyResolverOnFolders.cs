using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;

namespace Mono.Debugging.Metadata
{
  /// <summary>
  /// Finds an assembly by name as "Name.dll" or "Name.exe" in the folders of the debuggee's modules, which are added as
  /// the modules' metadata is read.
  /// </summary>
  public class AssemblyResolverOnFolders : IAssemblyResolver
  {
    private readonly List<VirtualFileSystemPath> myFolders;

    public AssemblyResolverOnFolders(IEnumerable<VirtualFileSystemPath> folders) => myFolders = folders.ToList();

    public void AddPath(VirtualFileSystemPath folder)
    {
      lock (myFolders)
        if (!myFolders.Contains(folder))
          myFolders.Add(folder);
    }

    public bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation location, IModuleReferenceResolveContext context)
    {
      VirtualFileSystemPath[] folders;
      lock (myFolders)
        folders = myFolders.ToArray();
      location = folders.SelectMany(folder => new[] { ".dll", ".exe" }.Select(extension => FileSystemPath.Parse(Path.Combine(folder.FullPath, name.Name + extension))))
        .Where(path => path.ExistsFile).Select(path => new AssemblyLocation(path.ToVirtualFileSystemPath())).FirstOrDefault();
      return location != null;
    }
  }
}
