using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.MetadataAndPdb;
using Debugger.Common.PathResolution;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.ModuleSymbols;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>
  /// A module loaded in the Mono runtime, with its symbols and the types the runtime reported for it,
  /// looked up by full name and by source file name.
  /// </summary>
  public class SoftDebuggerModuleInfo : IModuleInfo<ModuleMirror>
  {
    private readonly object myTypesLock = new object();
    private readonly Dictionary<string, List<TypeMirror>> myTypesByName = new Dictionary<string, List<TypeMirror>>();
    private readonly Dictionary<ShortName, List<TypeMirror>> myTypesBySourceFile = new Dictionary<ShortName, List<TypeMirror>>();
    private readonly HashSet<long> myTypeIds = new HashSet<long>();

    public SoftDebuggerModuleInfo(Lifetime lifetime, [NotNull] SoftDebuggerSession session, [NotNull] SoftDebuggerAssemblyInfo assemblyInfo, [NotNull] ModuleMirror module)
    {
      Lifetime = lifetime;
      Session = session;
      AssemblyInfo = assemblyInfo;
      Module = module;
      Mvid = module.ModuleVersionId;
      var assembly = module.Assembly;
      // A dynamic assembly has no file: its path stays empty and the module's name stands for it.
      AssemblyPath = assembly.IsDynamic ? FileSystemPath.Empty : FileSystemPath.TryParse(assembly.Location);
      FileName = AssemblyPath.IsEmpty ? module.Name : AssemblyPath.Name;
      IsCorLib = assembly.Id == assembly.Domain.Corlib.Id;
      Symbols = new SoftModuleSymbols(this);
    }

    public SoftDebuggerSession Session { get; }

    public SoftDebuggerAssemblyInfo AssemblyInfo { get; }

    public Lifetime Lifetime { get; }

    public ModuleMirror Module { get; }

    public Guid Mvid { get; }

    public SoftModuleSymbols Symbols { get; }

    public DebuggerModuleMetadata Metadata => Session.MetadataStorage.GetModuleMetadata(Module);

    public FileSystemPath AssemblyPath { get; }

    public string FileName { get; }

    public bool IsCorLib { get; }

    IDebuggerSession IModuleInfo.Session => Session;

    IModuleSymbols IModuleInfo.Symbols => Symbols;

    /// <summary>Records a type the runtime reported for this module; a type already known is skipped.</summary>
    public void AddType([NotNull] TypeMirror type)
    {
      var sourceFiles = type.GetSourceFiles(false);
      lock (myTypesLock)
      {
        if (!myTypeIds.Add(type.Id))
          return;
        Add(myTypesByName, type.FullName, type);
        foreach (var sourceFile in sourceFiles)
          Add(myTypesBySourceFile, ShortName.Create(sourceFile), type);
      }
    }

    [NotNull]
    public IReadOnlyList<TypeMirror> GetTypes([NotNull] string fullName) => Get(myTypesByName, fullName);

    /// <summary>The types with a source file of this name, whatever its folder; callers match the full path.</summary>
    [NotNull]
    public IReadOnlyList<TypeMirror> GetTypes(ShortName shortName) => Get(myTypesBySourceFile, shortName);

    [NotNull]
    public IReadOnlyList<TypeMirror> GetTypes([NotNull] IUserDebugPath path) => GetTypes(path.ShortName);

    [NotNull]
    public IReadOnlyList<TypeMirror> GetTypes([NotNull] ISymbolUrl url) => GetTypes(url.ShortName);

    [NotNull]
    public IReadOnlyList<TypeMirror> GetAllTypes()
    {
      lock (myTypesLock)
        return myTypesByName.Values.SelectMany(x => x).ToArray();
    }

    private static void Add<TKey>(Dictionary<TKey, List<TypeMirror>> types, TKey key, TypeMirror type)
    {
      if (!types.TryGetValue(key, out var list))
        types[key] = list = new List<TypeMirror>();
      list.Add(type);
    }

    private IReadOnlyList<TypeMirror> Get<TKey>(Dictionary<TKey, List<TypeMirror>> types, TKey key)
    {
      lock (myTypesLock)
        return types.TryGetValue(key, out var list) ? list.ToArray() : Array.Empty<TypeMirror>();
    }
  }
}
