// Stand-in for the host metadata reader's folder resolver: finds "<Name>.dll" or "<Name>.exe" in the folders it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace JetBrains.Metadata.Utils
{
  public class AssemblyResolverOnFolders : IAssemblyResolver
  {
    private readonly List<VirtualFileSystemPath> myFolders;
    private readonly Func<VirtualFileSystemPath, bool> myFilter;

    /// <summary>Only files that <paramref name="filter"/> accepts are answered.</summary>
    public AssemblyResolverOnFolders(object metadataProvider, IEnumerable<VirtualFileSystemPath> folders, Func<VirtualFileSystemPath, bool> filter)
    {
      myFolders = folders.ToList();
      myFilter = filter;
    }

    public void AddPath(VirtualFileSystemPath folder)
    {
      lock (myFolders)
        if (!myFolders.Contains(folder)) myFolders.Add(folder);
    }

    public bool IsUnderResolvePaths(VirtualFileSystemPath path)
    {
      lock (myFolders) return myFolders.Any(f => f.Path.IsPrefixOf(path.Path));
    }

    public bool ResolveAssembly(AssemblyNameInfo name, out AssemblyLocation? location, IModuleReferenceResolveContext context)
    {
      VirtualFileSystemPath[] folders;
      lock (myFolders) folders = myFolders.ToArray();
      location = folders.SelectMany(f => new[] { ".dll", ".exe" }.Select(e => new VirtualFileSystemPath(FileSystemPath.Parse(Path.Combine(f.FullPath, name.Name + e)))))
        .Where(p => p.ExistsFile && myFilter(p)).Select(p => new AssemblyLocation(p)).FirstOrDefault();
      return location != null;
    }
  }
}
