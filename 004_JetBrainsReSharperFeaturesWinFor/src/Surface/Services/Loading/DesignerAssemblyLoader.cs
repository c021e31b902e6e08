/*
 * Locates and loads assemblies for the designer and keeps a cache of everything it has loaded. A
 * lookup checks the cache first. On a miss it asks a resolver chain that searches the registered
 * folders and then the current runtime's GAC. The found file is loaded into the default load
 * context, or from a byte copy when it lies under a registered output directory. The cache starts
 * with every assembly already in the current AppDomain, and GetLoadedAssemblyPath reports no path
 * for those starting entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading
{
  public class DesignerAssemblyLoader : IAssemblyLoader
  {
    private readonly ILogger myLogger;
    /// <summary>
    /// Exact full names of the assemblies present at construction.
    /// </summary>
    private readonly HashSet<string> myInitialAssemblies;

    private readonly struct AssemblyAndLocation
    {
      public Assembly Assembly { get; }
      public FileSystemPath Location { get; }

      public AssemblyAndLocation(Assembly assembly, FileSystemPath location)
      {
        Assembly = assembly;
        Location = location;
      }
    }

    /// <summary>
    /// Starting AppDomain assemblies are keyed by full name. Later loads are keyed by simple name,
    /// or by the full name when it cannot be parsed.
    /// </summary>
    private readonly Dictionary<string, AssemblyAndLocation> myLoadedAssemblies = new();
    private readonly IAssemblyResolver myAssemblyResolver;
    private readonly AssemblyResolverOnFolders myFolderAssemblyResolver;
    /// <summary>
    /// Full-path prefixes. A resolved file whose path starts with one of these is loaded from its
    /// bytes instead of by path.
    /// </summary>
    private readonly HashSet<string> myOutputDirectories;

    protected DesignerAssemblyLoader(ILogger logger, params FileSystemPath[] knownDirectories)
    {
      myLogger = logger;
      // Folder candidates must pass VerifyIsNotResAssembly, so missing files, files without
      // readable metadata and reference assemblies are skipped.
      myFolderAssemblyResolver = new AssemblyResolverOnFolders(MetadataProviderFactory.DefaultProvider, knownDirectories.Select(t => t.ToVirtualFileSystemPath()),
        VerifyIsNotResAssembly);
      // Folders are searched first. The running runtime's GAC is the fallback and accepts the same
      // or a newer version.
      myAssemblyResolver = new CombiningAssemblyResolver(myFolderAssemblyResolver,
        DotNetFrameworkGacAssemblyResolver.CreateOnCurrentRuntimeGac(GacResolvePreferences.MatchSameOrNewer));
      myOutputDirectories = [];
      foreach (var appDomainAssembly in System.AppDomain.CurrentDomain.GetAssemblies())
      {
        if (appDomainAssembly.FullName == null)
          continue;
        myLoadedAssemblies[appDomainAssembly.FullName] = new AssemblyAndLocation(appDomainAssembly, appDomainAssembly.Location.ToFileSystemPath());
      }

      // Taken after seeding, so only assemblies present at construction count as initial.
      myInitialAssemblies = myLoadedAssemblies.Select(a => a.Key).ToHashSet();
    }

    public virtual Assembly GetAssemblyByName(string fullAssemblyName)
    {
      var name = AssemblyNameInfo.TryParse(fullAssemblyName)?.Name;
      if (myLoadedAssemblies.TryGetValue(fullAssemblyName, out var aar) || (name != null && myLoadedAssemblies.TryGetValue(name, out aar)))
        return aar.Assembly;

      var assemblyNameInfo = AssemblyNameInfo.Parse(fullAssemblyName);
      myAssemblyResolver.ResolveAssembly(assemblyNameInfo, out var assemblyLocation, new EmptyResolveContext());
      var path = assemblyLocation?.AssemblyPhysicalPath;
      if (path == null)
      {
        myLogger.Verbose($"Can't load assembly: {fullAssemblyName}");
        return null;
      }
      // Output-directory files are loaded from an in-memory byte copy rather than by path. All
      // other files go through the default AssemblyLoadContext by path.
      var assembly = myOutputDirectories.Any(d => path.FullPath.StartsWith(d))
        ? Assembly.Load(File.ReadAllBytes(path.FullPath))
        : AssemblyLoadContext.Default.LoadFromAssemblyPath(path.FullPath);

      aar = new AssemblyAndLocation(assembly, path.ToNativeFileSystemPath());
      // Storing under the simple name means a later request for another version of the same name
      // reuses this assembly.
      myLoadedAssemblies.Add(name ?? fullAssemblyName, aar);
      return aar.Assembly;
    }

    public Assembly SafeGetAssemblyByName(string fullAssemblyName)
    {
      // The scope returned by WithKnownAssemblies is disposed when the lookup returns, even if it
      // throws.
      using (CurrentDomainAssemblyResolver.WithKnownAssemblies(this))
        return GetAssemblyByName(fullAssemblyName);
    }

    public System.Type SafeGetType(string typeName, Assembly assembly)
    {
      // throwOnError and ignoreCase are both true, so a missing type throws. A null assembly
      // yields null without any lookup.
      using (CurrentDomainAssemblyResolver.WithKnownAssemblies(this))
        return assembly?.GetType(typeName, true, true);
    }

    [CanBeNull]
    public FileSystemPath GetLoadedAssemblyPath(string fullAssemblyName)
    {
      // This check matches the exact full-name string only.
      if (myInitialAssemblies.Contains(fullAssemblyName))
        return null;
      var name = AssemblyNameInfo.TryParse(fullAssemblyName)?.Name;
      if (!myLoadedAssemblies.TryGetValue(fullAssemblyName, out var path) && (name == null || !myLoadedAssemblies.TryGetValue(name, out path)))
        return null;
      return path.Location;
    }

    public void AddDirectory(FileSystemPath directoryPath)
    {
      // Folders already covered by a registered path are skipped. AddDirectories below adds paths
      // without this check.
      if (!myFolderAssemblyResolver.IsUnderResolvePaths(directoryPath.ToVirtualFileSystemPath()))
        myFolderAssemblyResolver.AddPath(directoryPath.ToVirtualFileSystemPath());
    }

    public void AddDirectories(params FileSystemPath[] directoryPaths)
    {
      foreach (var directoryPath in directoryPaths)
        myFolderAssemblyResolver.AddPath(directoryPath.ToVirtualFileSystemPath());
    }

    public void AddOutputDirectories(params FileSystemPath[] directoryPaths)
    {
      foreach (var directoryPath in directoryPaths)
      {
        myFolderAssemblyResolver.AddPath(directoryPath.ToVirtualFileSystemPath());
        // GetAssemblyByName matches this raw FullPath string as a prefix.
        myOutputDirectories.Add(directoryPath.FullPath);
      }
    }

    public IEnumerable<Assembly> AddAndLoadDirectories(params FileSystemPath[] directoryPaths)
    {
      AddDirectories(directoryPaths);
      // Each distinct file name without its extension is requested once, so Foo.dll and Foo.xml
      // produce a single request for "Foo". Names that fail to resolve give null entries, and
      // ToArray makes the loads happen immediately.
      return
        directoryPaths.SelectMany(d => d.GetChildFiles())
          .Select(p => p.NameWithoutExtension)
          .Distinct()
          .Select(GetAssemblyByName)
          .ToArray();
    }

    private static bool VerifyIsNotResAssembly(VirtualFileSystemPath path)
    {
      if (!path.ExistsFile)
        return false;

      using (var loader = new MetadataLoader(Array.Empty<VirtualFileSystemPath>()))
      {
        // The metadata loader is disposed right after the check. A file with no readable assembly
        // metadata is rejected.
        var assembly = loader.TryLoadFrom(path, JetFunc<AssemblyNameInfo>.False, true, null);
        if (assembly == null || assembly.HasCustomAttribute("System.Runtime.CompilerServices.ReferenceAssemblyAttribute"))
          return false;
        return true;
      }
    }
  }
}
