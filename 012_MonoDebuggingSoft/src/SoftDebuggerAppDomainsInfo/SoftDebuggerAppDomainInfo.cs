/*
 * Holds the debugger's view of one application domain and caches one SoftDebuggerAssemblyInfo per
 * assembly, keyed through the inherited holder by the assembly's Id. Module lookups always go
 * through the owning assembly's info, so a module entry lives under its assembly's entry. Before
 * listing assemblies, the cached count is compared with the runtime's assembly list, and every
 * runtime assembly is replayed through the session's assembly processor when the counts differ.
 * Each assembly info it creates is subscribed to CorLibLoaded, which is how CorLib gets filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Utils;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  public class SoftDebuggerAppDomainInfo : ObjectInfoHolder<long, AssemblyMirror, SoftDebuggerAssemblyInfo>, IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>, IAppDomainInfo
  {
    [NotNull]
    private readonly AssemblyAttributeCollector myAssemblyAttributeCollector;

    /// <summary>
    /// The mirror's long Id is cast to ulong; the manager's GetAppDomainInfoById matches against
    /// this value, not against the long key used for caching.
    /// </summary>
    public ulong Id => (ulong)AppDomain.Id;

    public string Name => AppDomain.FriendlyName;

    public Lifetime Lifetime { get; }

    public SoftDebuggerSession Session { get; }

    public AppDomainMirror AppDomain { get; }

    /// <summary>
    /// Stays null until some assembly info of this domain raises CorLibLoaded; only OnCorLibLoaded
    /// assigns it.
    /// </summary>
    public IModuleInfo<ModuleMirror> CorLib { get; private set; }

    IDebuggerSession IAppDomainInfo.Session => this.Session;

    public SoftDebuggerAppDomainInfo(Lifetime lifetime, [NotNull] SoftDebuggerSession session, [NotNull] AppDomainMirror appDomain, [NotNull] AssemblyAttributeCollector assemblyAttributeCollector)
      : base(lifetime, null)
    {
      this.myAssemblyAttributeCollector = assemblyAttributeCollector;
      this.Lifetime = lifetime;
      this.Session = session;
      this.AppDomain = appDomain;
    }

    [NotNull]
    public SoftDebuggerAssemblyInfo GetOrCreateAssemblyInfo([NotNull] AssemblyMirror assembly) => this.GetOrCreateObjectInfo(assembly);

    [NotNull]
    public SoftDebuggerModuleInfo GetOrCreateModuleInfo([NotNull] ModuleMirror module) => this.GetOrCreateAssemblyInfo(module.Assembly).GetOrCreateModuleInfo(module);

    [CanBeNull]
    public SoftDebuggerAssemblyInfo TryGetAssemblyInfo([NotNull] AssemblyMirror assembly) => this.TryGetObjectInfo(assembly);

    [CanBeNull]
    public SoftDebuggerModuleInfo TryGetModuleInfo([NotNull] ModuleMirror module) => this.TryGetAssemblyInfo(module.Assembly)?.TryGetModuleInfo(module);

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    [NotNull]
    public IEnumerable<SoftDebuggerAssemblyInfo> GetAllAssemblies() => this.Session.Logger.Catch<IEnumerable<SoftDebuggerAssemblyInfo>>(() =>
    {
      this.CheckAssemblyCache();
      return this.GetAllObjectsInfo();
    }) ?? Array.Empty<SoftDebuggerAssemblyInfo>();

    public bool RemoveAssemblyInfo([NotNull] AssemblyMirror assembly) => this.RemoveObjectInfo(assembly);

    IAssemblyInfo<AssemblyMirror, ModuleMirror> IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetOrCreateAssemblyInfo(AssemblyMirror assembly) => this.GetOrCreateObjectInfo(assembly);

    IModuleInfo<ModuleMirror> IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetOrCreateModuleInfo(ModuleMirror module) => this.GetOrCreateModuleInfo(module);

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    IEnumerable<IAssemblyInfo<AssemblyMirror, ModuleMirror>> IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetAllAssemblies() => this.Session.Logger.Catch<IEnumerable<IAssemblyInfo<AssemblyMirror, ModuleMirror>>>(() =>
    {
      this.CheckAssemblyCache();
      return this.GetAllObjectsInfo();
    }) ?? Enumerable.Empty<IAssemblyInfo<AssemblyMirror, ModuleMirror>>();

    /// <summary>
    /// The mismatch test uses counts alone: for example, 5 runtime assemblies against 4 cached
    /// infos triggers reprocessing of all five, while equal counts trigger nothing.
    /// </summary>
    private void CheckAssemblyCache()
    {
      AssemblyMirror[] assemblies = this.AppDomain.GetAssemblies(false);
      if (assemblies.Count() != Enumerable.Count(this.GetAllObjectsInfo()))
      {
        this.Session.Logger.Trace("Assembly mirror count mismatches with cached infos for domain " + this.AppDomain.FriendlyName + ". Recaching assemblies...");
        this.Session.Logger.DoActivity("Assembly cache invalidation for " + this.AppDomain.FriendlyName, null, () =>
        {
          // Every assembly, cached or not, is handed to the processor, which decides whether
          // anything has to be done for it.
          foreach (AssemblyMirror assembly in assemblies)
            this.Session.AssemblyEventsProcessor.ProcessLoadedAssemblyIfNeeded(assembly);
        });
      }
    }

    bool IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>.RemoveAssemblyInfo(AssemblyMirror assembly) => this.RemoveObjectInfo(assembly);

    /// <summary>
    /// Two mirror objects with the same Id share one cached info.
    /// </summary>
    protected override long GetKey(AssemblyMirror obj) => obj.Id;

    protected override SoftDebuggerAssemblyInfo CreateObjectInfo(Lifetime lifetime, AssemblyMirror assembly)
    {
      SoftDebuggerAssemblyInfo assemblyInfo = new SoftDebuggerAssemblyInfo(lifetime, this.Session, this, assembly);
      // Lets this domain learn its corlib module from whichever assembly info reports it.
      assemblyInfo.CorLibLoaded += this.OnCorLibLoaded;
      return assemblyInfo;
    }

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    IEnumerable<IModuleInfo<ModuleMirror>> IAppDomainInfo<AppDomainMirror, AssemblyMirror, ModuleMirror>.GetAllModules() => this.GetAllModules();

    /// <summary>
    /// Goes through GetAllModules and thus GetAllAssemblies, so the cache check runs before
    /// attributes are gathered, and the modules are materialised into an array for the collector.
    /// </summary>
    public IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(string attributeFullName) => this.myAssemblyAttributeCollector.GetAttributes(attributeFullName, this.GetAllModules().ToArray());

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    IEnumerable<IModuleInfo> IAppDomainInfo.GetAllModules() => this.GetAllModules();

    [Obsolete("Usage of this method is discouraged in Mono because application domains can be unloaded asynchronously")]
    private IEnumerable<SoftDebuggerModuleInfo> GetAllModules() => Enumerable.SelectMany(this.GetAllAssemblies(), x => x.GetAllModules());

    /// <summary>
    /// A non-corlib module raises ArgumentException; a second corlib only logs a warning and then
    /// replaces the earlier one, so the last report wins.
    /// </summary>
    private void OnCorLibLoaded(IModuleInfo<ModuleMirror> moduleInfo)
    {
      if (!moduleInfo.IsCorLib)
        throw new ArgumentException();
      if (this.CorLib != null)
        this.Session.Logger.Warn("CorLib for " + this.AppDomain.FriendlyName + " already loaded");
      this.CorLib = moduleInfo;
    }
  }
}
