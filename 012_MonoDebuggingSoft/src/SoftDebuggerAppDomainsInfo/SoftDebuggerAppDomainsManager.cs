/*
 * Keeps the session-wide registry of application domains for the soft debugger, caching one
 * SoftDebuggerAppDomainInfo per AppDomainMirror keyed by the domain's Id. Assembly and module
 * requests are routed via assembly.Domain and module.Assembly to the owning domain's info, so
 * get-or-create calls build missing domain and assembly entries on the way, while Try and Remove
 * calls create nothing. Symbol-document queries walk every module of every domain and keep the
 * documents its symbols return. When runtime symbols are requested, types for the path's short
 * name are refreshed first and the flag is swapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Utils;
using JetBrains.Annotations;
using JetBrains.Util;
using Debugger.Common;
using Mono.Debugging.Client;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  [DebuggerSessionComponent(typeof (SoftDebuggerType))]
  public class SoftDebuggerAppDomainsManager : ObjectInfoHolder<long, AppDomainMirror, SoftDebuggerAppDomainInfo>, IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>, IAppDomainsManager<ModuleMirror>, IAppDomainsManager
  {
    public SoftDebuggerSession Session { get; }

    IDebuggerSession IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.Session => this.Session;

    public SoftDebuggerAppDomainsManager(Lifetime lifetime, [NotNull] SoftDebuggerSession session)
      : base(lifetime, null)
    {
      this.Session = session;
    }

    [NotNull]
    public SoftDebuggerAppDomainInfo GetOrCreateAppDomainInfo([NotNull] AppDomainMirror appDomain) => this.GetOrCreateObjectInfo(appDomain);

    [NotNull]
    public SoftDebuggerAssemblyInfo GetOrCreateAssemblyInfo([NotNull] AssemblyMirror assembly) => this.GetOrCreateAppDomainInfo(assembly.Domain).GetOrCreateAssemblyInfo(assembly);

    [NotNull]
    public SoftDebuggerModuleInfo GetOrCreateModuleInfo([NotNull] ModuleMirror module) => this.GetOrCreateAssemblyInfo(module.Assembly).GetOrCreateModuleInfo(module);

    [CanBeNull]
    public SoftDebuggerAppDomainInfo TryGetAppDomainInfo([NotNull] AppDomainMirror appDomain) => this.TryGetObjectInfo(appDomain);

    [CanBeNull]
    public SoftDebuggerAssemblyInfo TryGetAssemblyInfo([NotNull] AssemblyMirror assembly) => this.TryGetAppDomainInfo(assembly.Domain)?.TryGetAssemblyInfo(assembly);

    [CanBeNull]
    public SoftDebuggerModuleInfo TryGetModuleInfo([NotNull] ModuleMirror module) => this.TryGetAssemblyInfo(module.Assembly)?.TryGetModuleInfo(module);

    [NotNull]
    public IEnumerable<SoftDebuggerAppDomainInfo> GetAllAppDomains() => this.GetAllObjectsInfo();

    /// <summary>
    /// Returns false without creating a domain entry when the assembly's domain is not cached.
    /// </summary>
    public bool RemoveAssemblyInfo([NotNull] AssemblyMirror assembly) => this.TryGetAppDomainInfo(assembly.Domain)?.RemoveAssemblyInfo(assembly) ?? false;

    public bool RemoveAppDomianInfo([NotNull] AppDomainMirror appDomain) => this.RemoveObjectInfo(appDomain);

    IAssemblyInfo<AssemblyMirror, ModuleMirror> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetOrCreateAssemblyInfo(AssemblyMirror assembly) => this.GetOrCreateAssemblyInfo(assembly);

    IModuleInfo<ModuleMirror> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetOrCreateModuleInfo(ModuleMirror module) => this.GetOrCreateModuleInfo(module);

    IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.TryGetAppDomainInfo(AppDomainMirror appDomain) => this.TryGetObjectInfo(appDomain);

    IAssemblyInfo<AssemblyMirror, ModuleMirror> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.TryGetAssemblyInfo(AssemblyMirror assembly) => this.TryGetAssemblyInfo(assembly);

    IModuleInfo<ModuleMirror> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.TryGetModuleInfo(ModuleMirror module) => this.TryGetModuleInfo(module);

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    IEnumerable<IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>> IAppDomainsManager<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetAllAppDomains() => this.GetAllObjectsInfo();

    protected override long GetKey(AppDomainMirror appDomain) => appDomain.Id;

    /// <summary>
    /// Each domain gets its own AssemblyAttributeCollector built from the session's MetadataStorage
    /// and Logger.
    /// </summary>
    protected override SoftDebuggerAppDomainInfo CreateObjectInfo(Lifetime lifetime, AppDomainMirror appDomain) => new SoftDebuggerAppDomainInfo(lifetime, this.Session, appDomain, new AssemblyAttributeCollector(this.Session.MetadataStorage, this.Session.Logger));

    /// <summary>
    /// Each domain's GetAllAssemblies runs its own count check against the runtime, so enumerating
    /// here can register assemblies in every cached domain.
    /// </summary>
    public IEnumerable<SoftDebuggerAssemblyInfo> GetAllAssemblies() => Enumerable.SelectMany(this.GetAllAppDomains(), x => x.GetAllAssemblies());

    IEnumerable<IModuleInfo<ModuleMirror>> IAppDomainsManager<ModuleMirror>.GetAllModules() => this.GetAllModules();

    IEnumerable<IModuleInfo> IAppDomainsManager.GetAllModules() => this.GetAllModules();

    public IEnumerable<SoftDebuggerModuleInfo> GetAllModules() => Enumerable.SelectMany(this.GetAllAssemblies(), x => x.GetAllModules());

    /// <summary>
    /// The runtime-symbol refresh runs at call time, before the module walk starts, and a module is
    /// paired with a document only when its symbols return one.
    /// </summary>
    public IEnumerable<Tuple<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>> GetSymbolDocumentsWithModules(IUserDebugPath userPath, SymbolsSourceType symbolsSourceType)
    {
      symbolsSourceType = this.UpdateRuntimeSymbols(symbolsSourceType, userPath.ShortName);
      return this.GetAllModules().SelectNotNull<SoftDebuggerModuleInfo, Tuple<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>>(x =>
      {
        // Symbols is cast to IReadonlyModuleSymbols, so a module whose symbols object lacks that
        // interface throws InvalidCastException here.
        IManagedSymbolDocument document = ((IReadonlyModuleSymbols) x.Symbols).GetDocument(userPath, symbolsSourceType, false);
        return document == null ? null : Tuple.Create<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>(document, x);
      });
    }

    /// <summary>
    /// Same flow as the path overload, but the lookup is by symbol URL and the refresh uses the
    /// URL's short name.
    /// </summary>
    public IEnumerable<Tuple<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>> GetSymbolDocumentsWithModules(ISymbolUrl url, SymbolsSourceType symbolsSourceType)
    {
      symbolsSourceType = this.UpdateRuntimeSymbols(symbolsSourceType, url.ShortName);
      return this.GetAllModules().SelectNotNull<SoftDebuggerModuleInfo, Tuple<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>>(x =>
      {
        IManagedSymbolDocument document = ((IReadonlyModuleSymbols) x.Symbols).GetDocument(url, symbolsSourceType, false);
        return document == null ? null : Tuple.Create<IManagedSymbolDocument, IModuleInfo<ModuleMirror>>(document, x);
      });
    }

    /// <summary>
    /// Returns only the documents, without their modules; modules with no matching document are
    /// dropped.
    /// </summary>
    public IEnumerable<IManagedSymbolDocument> GetSymbolDocuments(IUserDebugPath userPath, SymbolsSourceType symbolsSourceType)
    {
      symbolsSourceType = this.UpdateRuntimeSymbols(symbolsSourceType, userPath.ShortName);
      return this.GetAllModules().SelectNotNull<SoftDebuggerModuleInfo, IManagedSymbolDocument>(x => ((IReadonlyModuleSymbols) x.Symbols).GetDocument(userPath, symbolsSourceType, false));
    }

    /// <summary>
    /// URL-based counterpart of the path overload above, with the same refresh step and null
    /// filtering.
    /// </summary>
    public IEnumerable<IManagedSymbolDocument> GetSymbolDocuments(ISymbolUrl url, SymbolsSourceType symbolsSourceType)
    {
      symbolsSourceType = this.UpdateRuntimeSymbols(symbolsSourceType, url.ShortName);
      return this.GetAllModules().SelectNotNull<SoftDebuggerModuleInfo, IManagedSymbolDocument>(x => ((IReadonlyModuleSymbols) x.Symbols).GetDocument(url, symbolsSourceType, false));
    }

    IAppDomainInfo IAppDomainsManager.GetAppDomainInfoById(ulong id) => this.GetAppDomainInfoById(id);

    /// <summary>
    /// Linear scan over the cached domains comparing the ulong Id; returns null when no domain
    /// matches.
    /// </summary>
    public SoftDebuggerAppDomainInfo GetAppDomainInfoById(ulong id) => Enumerable.FirstOrDefault(this.GetAllAppDomains(), x => x.Id == id);

    /// <summary>
    /// When RuntimeSymbols is absent the value comes back unchanged and no types are refreshed.
    /// Otherwise types for the short name are updated, then XOR clears RuntimeSymbols (known to be
    /// set) and OR adds RuntimeSymbolsUpdated, since ^ binds tighter than |; for example,
    /// RuntimeSymbols combined with one other flag becomes that other flag plus
    /// RuntimeSymbolsUpdated.
    /// </summary>
    private SymbolsSourceType UpdateRuntimeSymbols(SymbolsSourceType symbolsSourceType, ShortName shortName)
    {
      if (!symbolsSourceType.Has(SymbolsSourceType.RuntimeSymbols))
        return symbolsSourceType;
      TypeMirrorUtil.UpdateTypesForPath(this.Session, shortName);
      return symbolsSourceType ^ SymbolsSourceType.RuntimeSymbols | SymbolsSourceType.RuntimeSymbolsUpdated;
    }
  }
}
