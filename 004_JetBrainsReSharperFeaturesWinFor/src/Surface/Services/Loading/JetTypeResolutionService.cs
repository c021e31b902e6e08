/*
 * Resolves type names and assemblies for the designer. The constructor fills a type cache from
 * assemblies already loaded, registers reference and output directories with the loader, and may
 * load extended designer folders whose types become routing entries. GetType tries, in order, the
 * routing entries, a type-to-assembly map filled by UpdateTypeToAssemblyCache, the cache, and
 * loading by qualified name. It then builds generic and array types and applies substitutions
 * before a final scan. myTypeCache is shared and written by several lookup paths, so a hit from
 * one path serves the others. ReferenceAssembly reports assembly paths through the
 * addProjectAssembly signal.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Extension;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;
using Microsoft.DotNet.DesignTools.TypeRouting;
using AssemblyLoader = JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.WinFormsDesignerAssemblyLoader;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading
{
  public class JetTypeResolutionService
  {
    [NotNull]
    private readonly ISignal<FilePath> myAddProjectAssembly;
    private readonly DesignerMode myDesignerMode;
    [NotNull]
    private readonly Dictionary<string, Type> myTypeCache = new();
    [NotNull]
    private readonly Dictionary<string, string> myTypeNameToAssemblyCache = new();
    [NotNull]
    private readonly ILogger myLogger;
    [NotNull]
    private readonly RoutedDefinitions myRoutedDefinitions = new();

    public JetTypeResolutionService(
      [NotNull] IReadOnlyList<FileSystemPath> referenceAssemblies,
      [NotNull] IReadOnlyList<FileSystemPath> outputDirectories,
      [NotNull] ISignal<FilePath> addProjectAssembly,
      DesignerMode designerMode,
      [NotNull] IAssemblyLoader assemblyLoader,
      [NotNull] ILogger logger)
    {
      myAddProjectAssembly = addProjectAssembly;
      myDesignerMode = designerMode;
      myLogger = logger;
      
      // Seeds myTypeCache with every type from the assemblies already loaded in this domain, keyed
      // by full name. When two assemblies define the same full name, the one enumerated later
      // wins.
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        try
        {
          // If GetTypes throws, the loop never starts, so that assembly adds no types and
          // construction carries on.
          foreach (var type in assembly.GetTypes())
          {
            if (type.FullName != null)
              myTypeCache[type.FullName] = type;
          }
        }
        catch (Exception) //some assemblies have unresolvable references
        {
        }
      }

      Loader = assemblyLoader as AssemblyLoader;
      using var loader = new MetadataLoader(Array.Empty<VirtualFileSystemPath>());

      // An assembly is kept only when its metadata loads and it lacks ReferenceAssemblyAttribute.
      // An unreadable file yields null, and null == false is false, so that file is dropped too.
      var filteredReferenceAssemblies = referenceAssemblies
        .Where(a => loader.TryLoadFrom(a.ToVirtualFileSystemPath())?.HasCustomAttribute("System.Runtime.CompilerServices.ReferenceAssemblyAttribute") == false)
        .ToList();
      
      // Output directories are removed here because they are registered separately, through
      // AddOutputDirectories.
      var directoriesToAdd = filteredReferenceAssemblies
        .Select(a => a.Directory)
        .Distinct()
        .Except(outputDirectories)
        .ToArray();

      Loader.AddDirectories(directoriesToAdd);
      Loader.AddOutputDirectories(outputDirectories.ToArray());
      
      if (NeedLoadExtendedDesigners(filteredReferenceAssemblies.ToArray()))
      {
        // Looks for the versioned Server subfolder under each directory. The unversioned subfolder
        // is tried only when no directory has the versioned one.
        var serverExtendedDirectories = directoriesToAdd
          .Select(d => d.Combine(@"Design\WinForms\17.0\Server\"))
          .Where(d => d.ExistsDirectory)
          .ToArray();
        
        if (serverExtendedDirectories.IsEmpty())
          serverExtendedDirectories = directoriesToAdd
            .Select(d => d.Combine(@"Design\WinForms\Server\"))
            .Where(d => d.ExistsDirectory)
            .ToArray();
        
        var designers = Loader.AddAndLoadDirectories(serverExtendedDirectories);
        
        // Designers loaded from these folders become routing entries, which GetType checks before
        // any other lookup.
        myRoutedDefinitions.AddRoutingFrom(designers.ToArray());
      }
    }

    /// <summary>
    /// An explicit WinForms or Extended mode decides at once. Otherwise the reference file names
    /// are tested against the patterns in order, and the first pattern matching any name decides. A
    /// name with a v25 to v29 suffix therefore hits the first entry, while a v24 name falls through
    /// to the broader pattern for the same prefix and gives WinForms.
    /// </summary>
    private bool NeedLoadExtendedDesigners(FileSystemPath[] references)
    {
      if (myDesignerMode == DesignerMode.WinForms)
        return false;

      if (myDesignerMode == DesignerMode.Extended)
        return true;

      var designerMode = DesignerMode.WinForms;
      var names = references.Select(a => a.Name).ToArray();
      var thirdPartyControlsAssemblies = new[]
      {
        (new Regex(@"^DevExpress.+v2[5-9]", RegexOptions.IgnoreCase | RegexOptions.Compiled), DesignerMode.Extended),
        (new Regex(@"^DevExpress.+", RegexOptions.IgnoreCase | RegexOptions.Compiled), DesignerMode.WinForms),
        (new Regex(@"^Telerik.+", RegexOptions.IgnoreCase | RegexOptions.Compiled), DesignerMode.Extended),
        (new Regex(@"^Infragistics.+", RegexOptions.IgnoreCase | RegexOptions.Compiled), DesignerMode.WinForms)
      };

      for (var i = 0; i < thirdPartyControlsAssemblies.Length; i++)
      {
        var thirdPartyControls = thirdPartyControlsAssemblies[i];
        if (names.Any(n => thirdPartyControls.Item1.IsMatch(n)))
        {
          designerMode = thirdPartyControls.Item2;
          myLogger.Info($"{thirdPartyControls.Item1} controls detected, designer will open in {designerMode} mode");
          return designerMode == DesignerMode.Extended;
        }
      }

      myLogger.Info($"No thirdparty controls detected, designer will open in {designerMode} mode");
      return false;
    }

    public AssemblyLoader Loader { get; }

    public Assembly GetAssembly(string fullAssemblyName)
    {
      return Loader.SafeGetAssemblyByName(fullAssemblyName);
    }

    /// <summary>
    /// Returns null when the loader cannot find the assembly and throwOnError is false; when
    /// throwOnError is true, it throws TypeLoadException instead.
    /// </summary>
    public Assembly GetAssembly(AssemblyName name, bool throwOnError)
    {
      var assembly = Loader.SafeGetAssemblyByName(name.FullName);

      if (assembly != null) 
        return assembly;
      
      return throwOnError
        ? throw new TypeLoadException($"Failed to load assembly {name}")
        : null;
    }

    /// <summary>
    /// Returns null, after logging a warning, when every stage fails.
    /// </summary>
    public Type GetType(string name, bool throwOnError)
    {
      // CodeTypeReference splits the name. For example, System.Int32[] gives BaseType System.Int32
      // and ArrayRank 1, and a generic name gives its base name plus TypeArguments.
      var typeReference = new CodeTypeReference(name);
      if (myRoutedDefinitions.TryGetDefinition(typeReference.BaseType, out var definition))
        return definition.TargetType;
      
      // Only generic or array names are reduced to the base name; plain names, including
      // assembly-qualified ones, are passed on whole.
      var type = name.Contains("[") || name.Contains("`") 
        ? typeReference.BaseType 
        : name;
      
      var standardResolvedType = TryGetFromPredefinedTypeCache(type, out var resolvedType)
        ? resolvedType
        : GetTypeInternal(type);

      // Each type argument goes through the same map-then-internal lookup, but without routing.
      if (typeReference.TypeArguments.Count != 0 && standardResolvedType != null)
      {
        var typeArguments = new List<Type>();
        foreach (CodeTypeReference typeArgument in typeReference.TypeArguments)
        {
          typeArguments.Add(
            TryGetFromPredefinedTypeCache(typeArgument.BaseType, out var resolvedArgumentType) 
              ? resolvedArgumentType 
              : GetTypeInternal(typeArgument.BaseType)
          );
        }

        standardResolvedType = standardResolvedType.MakeGenericType(typeArguments.ToArray());
      }

      if (typeReference.ArrayRank > 0 && standardResolvedType != null)
      {
        // Rank 1 uses MakeArrayType() because MakeArrayType(1) would produce a multidimensional
        // type of rank one rather than a T[] vector.
        standardResolvedType = typeReference.ArrayRank == 1
          ? standardResolvedType.MakeArrayType()
          : standardResolvedType.MakeArrayType(typeReference.ArrayRank);
      }
      
      // Any unresolved name ending in Designer is answered with FallbackDesignerFactory, so such
      // names never reach the warning below.
      if (standardResolvedType == null && typeReference.BaseType.EndsWith("Designer"))
      {
        return typeof(FallbackDesignerFactory);
      }
      
      // This exact server-qualified serializer name maps to the CodeDomSerializer available in
      // this process.
      if (name == "Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer, Microsoft.DotNet.DesignTools.Server")
        return typeof(CodeDomSerializer);
      
      // As a last resort, asks each assembly named in the type-to-assembly map for the full name,
      // and caches the first hit under that name.
      if (standardResolvedType == null)
      {
        // Look in the cache
        foreach (var typeAssemblyName in myTypeNameToAssemblyCache.Values)
        {
          standardResolvedType = Loader.SafeGetAssemblyByName(typeAssemblyName)?.GetType(name, false);
          
          if (standardResolvedType == null) continue;
          
          myTypeCache[name] = standardResolvedType;
          break;
        }
      }
      
      if (standardResolvedType == null)
      {
        myLogger.Warn($"Unable to resolve type '{name}'");
      }
      
      return standardResolvedType;
    }
    
    /// <summary>
    /// Checks the cache first. Otherwise it splits at the first comma, so "A.B, Asm" gives type A.B
    /// and assembly Asm. A name with no comma, or one starting with a comma, returns null.
    /// </summary>
    private Type GetTypeInternal(string name)
    {
      if (myTypeCache.TryGetValue(name, out var resolvedType)) 
        return resolvedType;
      
      var index = name.IndexOf(",", StringComparison.Ordinal);
      if (index <= 0)
        return null;

      var typeName = name;
      var typeNameNoAssembly = typeName.Substring(0, index);
      var assemblyName = typeName.Substring(index + 1, name.Length - index - 1).Trim();
      // On TypeLoadException or BadImageFormatException the bare type name is retried. That name
      // has no comma, so the retry can only hit myTypeCache; otherwise it returns null.
      try
      {
        var assembly = Loader.SafeGetAssemblyByName(assemblyName);
        var type = Loader.SafeGetType(typeNameNoAssembly, assembly);
        if (type == null)
          return null;
        // Cached under the whole qualified string, so later calls with the same string skip
        // loading.
        myTypeCache[typeName] = type;
        return type;
      }
      catch (TypeLoadException)
      {
        //Just in case it was a TypeLoadException
        return GetTypeInternal(typeNameNoAssembly);
      }
      catch (BadImageFormatException)
      {
        //Same
        return GetTypeInternal(typeNameNoAssembly);
      }
    }

    /// <summary>
    /// Shares myTypeCache with the other lookups, so a cached entry for name is returned without
    /// checking which assembly it came from. Only non-null results are cached.
    /// </summary>
    [CanBeNull]
    public Type GetType([NotNull] string name, [NotNull] Assembly assembly)
    {
      if (myTypeCache.TryGetValue(name, out var resolvedType)) 
        return resolvedType;
      var type = Loader.SafeGetType(name, assembly);
      if (type != null)
        myTypeCache[name] = type;
      return type;
    }

    /// <summary>
    /// Fires the signal only when the loader knows a path for the assembly; otherwise nothing
    /// happens.
    /// </summary>
    public void ReferenceAssembly(AssemblyNameInfo name)
    {
      var path = Loader.GetLoadedAssemblyPath(name.FullName);
      if (path != null)
        myAddProjectAssembly.Fire(new FilePath(path.FullPath, false));
    }

    public void AddSearchableDirectory(FileSystemPath directoryPath)
    {
      Loader.AddDirectory(directoryPath);
    }

    public void ReferenceAssembly(AssemblyName name)
    {
      var path = GetPathOfAssembly(name);
      if (path != null)
        myAddProjectAssembly.Fire(new FilePath(path, false));
    }

    [CanBeNull]
    public string GetPathOfAssembly(AssemblyName name)
    {
      return Loader.GetLoadedAssemblyPath(name.FullName)?.FullPath;
    }
    
    /// <summary>
    /// Builds "Name, Assembly" from the map and resolves it through GetTypeInternal, which caches
    /// the result under that qualified string.
    /// </summary>
    private bool TryGetFromPredefinedTypeCache(string name, out Type type)
    {
      type = null;
      if (!myTypeNameToAssemblyCache.ContainsKey(name))
        return false;
      
      var impliedAssemblyTypeName = name + ", " + myTypeNameToAssemblyCache[name];
      type = GetTypeInternal(impliedAssemblyTypeName);

      return type != null;
    }

    public void UpdateTypeToAssemblyCache(string typeToAssembly) => UpdateTypeToAssemblyCache(new[] { typeToAssembly });

    /// <summary>
    /// Each row has the form type|assembly, and only the first and last pipe-separated segments are
    /// used. A row without a pipe therefore maps a name to itself, and a later row for the same
    /// type overwrites the earlier one.
    /// </summary>
    public void UpdateTypeToAssemblyCache(IEnumerable<string> typeToAssemblyCache)
    {
      foreach (var row in typeToAssemblyCache)
      {
        var typeName = row.Split('|').First();
        var assemblyName = row.Split('|').Last();
        myTypeNameToAssemblyCache[typeName] = assemblyName;
      }
    }
  }
}
