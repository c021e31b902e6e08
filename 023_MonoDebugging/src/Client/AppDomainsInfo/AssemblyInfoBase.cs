/*
 * Holds the module infos of one assembly, keyed by the engine's module object, in the base holder
 * tied to a lifetime. The public lookups delegate to the holder's get-or-create, try-get and list
 * methods. New infos are made through the CreateObjectInfo override. That override fires
 * CorLibLoaded when the new info is the core library.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// Per-assembly cache of an engine's module infos. A module info that turns out to be the core library's is
  /// reported through <see cref="CorLibLoaded"/>.
  /// </summary>
  public abstract class AssemblyInfoBase<TKey, TAssembly, TModule, TModuleInfo> : ObjectInfoHolder<TKey, TModule, TModuleInfo>, IAssemblyInfo<TAssembly, TModule>
    where TModuleInfo : class, IModuleInfo<TModule>
  {
    protected AssemblyInfoBase(Lifetime lifetime, [NotNull] TAssembly assembly) : base(lifetime)
    {
      Assembly = assembly;
    }

    public TAssembly Assembly { get; }

    /// <summary>
    /// Raised only from CreateObjectInfo, so it fires when a core library info is created, not when
    /// one is looked up again.
    /// </summary>
    public event Action<IModuleInfo<TModule>> CorLibLoaded;

    [NotNull]
    public TModuleInfo GetOrCreateModuleInfo([NotNull] TModule module) => GetOrCreateObjectInfo(module);

    [CanBeNull]
    public TModuleInfo TryGetModuleInfo([NotNull] TModule module) => TryGetObjectInfo(module);

    [NotNull]
    public IEnumerable<TModuleInfo> GetAllModules() => GetAllObjectsInfo();

    /// <summary>
    /// The explicit interface members widen TModuleInfo to IModuleInfo&lt;TModule&gt;.
    /// </summary>
    IModuleInfo<TModule> IAssemblyInfo<TAssembly, TModule>.GetOrCreateModuleInfo(TModule module) => GetOrCreateModuleInfo(module);

    IModuleInfo<TModule> IAssemblyInfo<TAssembly, TModule>.TryGetModuleInfo(TModule module) => TryGetModuleInfo(module);

    IEnumerable<IModuleInfo<TModule>> IAssemblyInfo<TAssembly, TModule>.GetAllModules() => GetAllModules();

    /// <summary>
    /// Derived classes build the engine's module info here. The info should be tied to the lifetime
    /// it is given.
    /// </summary>
    protected abstract TModuleInfo CreateModuleInfo(Lifetime lifetime, [NotNull] TModule module);

    protected override TModuleInfo CreateObjectInfo(Lifetime lifetime, TModule module)
    {
      var moduleInfo = CreateModuleInfo(lifetime, module);
      // The handlers run synchronously, before the new info is returned to whoever asked for it.
      if (moduleInfo.IsCorLib)
        CorLibLoaded?.Invoke(moduleInfo);
      return moduleInfo;
    }
  }
}
