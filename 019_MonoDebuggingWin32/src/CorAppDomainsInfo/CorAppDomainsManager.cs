/*
 * Keeps one info per application domain and reaches assemblies and modules by walking up from
 * them. A module asks for its assembly, the assembly for its domain, and each level's info holds
 * the next level's registry. The GetOrCreate lookups call each level's GetOrCreate along that
 * path. The Try lookups give null at the first level that has no info. Session-wide queries
 * flatten every domain's modules. The explicit interface members forward to the typed ones, so
 * callers through the general interfaces get the same infos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// The session's registry of the application domains the runtime reported, keyed by the ICorDebugAppDomain
  /// itself; assemblies and modules are looked up through their domain.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorAppDomainsManager : ObjectInfoHolder<ICorDebugAppDomain, ICorDebugAppDomain, CorAppDomainInfo>,
    IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>, IAppDomainsManager<ICorDebugModule>, IAppDomainsManager
  {
    public CorAppDomainsManager(Lifetime lifetime, [NotNull] CorDebuggerSession session) : base(lifetime)
    {
      Session = session;
    }

    public CorDebuggerSession Session { get; }

    IDebuggerSession IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.Session => Session;

    [NotNull]
    public CorAppDomainInfo GetOrCreateAppDomainInfo([NotNull] ICorDebugAppDomain appDomain) => GetOrCreateObjectInfo(appDomain);

    [NotNull]
    public CorAssemblyInfo GetOrCreateAssemblyInfo([NotNull] ICorDebugAssembly assembly) =>
      GetOrCreateAppDomainInfo(assembly.GetAppDomain()).GetOrCreateAssemblyInfo(assembly);

    /// <summary>
    /// Two hops, module to assembly to domain, each going through the GetOrCreate lookup above.
    /// </summary>
    [NotNull]
    public CorModuleInfo GetOrCreateModuleInfo([NotNull] ICorDebugModule module) => GetOrCreateAssemblyInfo(module.GetAssembly()).GetOrCreateModuleInfo(module);

    [CanBeNull]
    public CorAppDomainInfo TryGetAppDomainInfo([NotNull] ICorDebugAppDomain appDomain) => TryGetObjectInfo(appDomain);

    /// <summary>
    /// Gives null as soon as the domain has no info, without creating one.
    /// </summary>
    [CanBeNull]
    public CorAssemblyInfo TryGetAssemblyInfo([NotNull] ICorDebugAssembly assembly) => TryGetAppDomainInfo(assembly.GetAppDomain())?.TryGetAssemblyInfo(assembly);

    [CanBeNull]
    public CorModuleInfo TryGetModuleInfo([NotNull] ICorDebugModule module) => TryGetAssemblyInfo(module.GetAssembly())?.TryGetModuleInfo(module);

    [NotNull]
    public IEnumerable<CorAppDomainInfo> GetAllAppDomains() => GetAllObjectsInfo();

    /// <summary>
    /// Removes only the domain's entry. Its assemblies and modules are reached through it, so they
    /// also drop out of GetAllModules and GetModulesForMvid.
    /// </summary>
    public bool RemoveAppDomianInfo([NotNull] ICorDebugAppDomain appDomain) => RemoveObjectInfo(appDomain);

    [NotNull]
    public IEnumerable<CorModuleInfo> GetAllModules() => GetAllAppDomains().SelectMany(x => x.GetAllModules());

    /// <summary>The modules of one version id: the same assembly loaded in several domains.</summary>
    [NotNull]
    public IEnumerable<CorModuleInfo> GetModulesForMvid(Guid mvid) => GetAllModules().Where(x => x.Mvid == mvid);

    /// <summary>
    /// A linear scan over all domains: the first one with the id is returned, or null when none
    /// matches.
    /// </summary>
    [CanBeNull]
    public CorAppDomainInfo GetAppDomainInfoById(ulong id) => GetAllAppDomains().FirstOrDefault(x => x.Id == id);

    IAssemblyInfo<ICorDebugAssembly, ICorDebugModule> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.GetOrCreateAssemblyInfo(ICorDebugAssembly assembly) => GetOrCreateAssemblyInfo(assembly);

    IModuleInfo<ICorDebugModule> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.GetOrCreateModuleInfo(ICorDebugModule module) => GetOrCreateModuleInfo(module);

    IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.TryGetAppDomainInfo(ICorDebugAppDomain appDomain) => TryGetAppDomainInfo(appDomain);

    IAssemblyInfo<ICorDebugAssembly, ICorDebugModule> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.TryGetAssemblyInfo(ICorDebugAssembly assembly) => TryGetAssemblyInfo(assembly);

    IModuleInfo<ICorDebugModule> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.TryGetModuleInfo(ICorDebugModule module) => TryGetModuleInfo(module);

    IEnumerable<IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>> IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.GetAllAppDomains() => GetAllAppDomains();

    IEnumerable<IModuleInfo<ICorDebugModule>> IAppDomainsManager<ICorDebugModule>.GetAllModules() => GetAllModules();

    IEnumerable<IModuleInfo> IAppDomainsManager.GetAllModules() => GetAllModules();

    IAppDomainInfo IAppDomainsManager.GetAppDomainInfoById(ulong id) => GetAppDomainInfoById(id);

    /// <summary>
    /// The domain interface object is its own key, with no id taken from it.
    /// </summary>
    protected override ICorDebugAppDomain GetKey(ICorDebugAppDomain appDomain) => appDomain;

    /// <summary>
    /// Each new domain info gets its own attribute collector over the session's metadata storage
    /// and logger. This relies on Session, which the constructor sets.
    /// </summary>
    protected override CorAppDomainInfo CreateObjectInfo(Lifetime lifetime, ICorDebugAppDomain appDomain) =>
      new CorAppDomainInfo(lifetime, appDomain, Session, new AssemblyAttributeCollector(Session.MetadataStorage, Session.Logger));
  }
}
