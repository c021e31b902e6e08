/*
 * Tracks one debuggee application domain and the assembly info objects created for it, keyed by
 * the COM assembly object. Module lookups go through the owning assembly's info, so a module can
 * only be found or created under its assembly. Each assembly info created here gets its
 * CorLibLoaded event wired to this instance, which is how the CorLib property gets filled in. The
 * generic and non-generic interface members forward to the public typed methods or to the base
 * holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using IAppDomainInfo = Mono.Debugging.Client.AppDomainsInfo.IAppDomainInfo;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  public class CorAppDomainInfo :
        ObjectInfoHolder<ICorDebugAssembly, ICorDebugAssembly, CorAssemblyInfo>,
        IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>,
        IAppDomainInfo
    {
        /// <summary>
        /// Used only by GetAssemblyAttributes, which hands it the modules of every assembly known
        /// at call time.
        /// </summary>
        [NotNull] private readonly Mono.Debugging.Utils.AssemblyAttributeCollector myAssemblyAttributeCollector;

        /// <summary>
        /// Id and Name call into the COM app domain on each access rather than holding a copy.
        /// </summary>
        public ulong Id => AppDomain.GetID();
        public string Name => AppDomain.GetName();
        public Lifetime Lifetime { get; }
        public CorDebuggerSession Session { get; }
        public ICorDebugAppDomain AppDomain { get; }

        /// <summary>
        /// Stays null until an assembly info reports its core library module through
        /// OnCorLibLoaded.
        /// </summary>
        [CanBeNull] public IModuleInfo<ICorDebugModule> CorLib { get; private set; }
        IDebuggerSession IAppDomainInfo.Session => Session;

        public CorAppDomainInfo(
            Lifetime lifetime,
            [NotNull] ICorDebugAppDomain appDomain,
            [NotNull] CorDebuggerSession session,
            [NotNull] Mono.Debugging.Utils.AssemblyAttributeCollector assemblyAttributeCollector) : base(lifetime)
        {
            Lifetime = lifetime;
            Session = session;
            myAssemblyAttributeCollector = assemblyAttributeCollector;
            AppDomain = appDomain;
        }

        [NotNull]
        public CorAssemblyInfo GetOrCreateAssemblyInfo([NotNull] ICorDebugAssembly assembly) =>
            base.GetOrCreateObjectInfo(assembly);

        [NotNull]
        public CorModuleInfo GetOrCreateModuleInfo([NotNull] ICorDebugModule module) =>
            GetOrCreateAssemblyInfo(module.GetAssembly()).GetOrCreateModuleInfo(module);

        [CanBeNull]
        public CorAssemblyInfo TryGetAssemblyInfo([NotNull] ICorDebugAssembly assembly) =>
            base.TryGetObjectInfo(assembly);

        [CanBeNull]
        public CorModuleInfo TryGetModuleInfo([NotNull] ICorDebugModule module) =>
            TryGetAssemblyInfo(module.GetAssembly())?.TryGetModuleInfo(module);

        [NotNull]
        public IEnumerable<CorAssemblyInfo> GetAllAssemblies() => base.GetAllObjectsInfo();

        public bool RemoveAssemblyInfo([NotNull] ICorDebugAssembly assembly) => base.RemoveObjectInfo(assembly);

        IAssemblyInfo<ICorDebugAssembly, ICorDebugModule> IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>
            .GetOrCreateAssemblyInfo(ICorDebugAssembly assembly) => GetOrCreateAssemblyInfo(assembly);

        IModuleInfo<ICorDebugModule> IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>
            .GetOrCreateModuleInfo(ICorDebugModule module) => GetOrCreateModuleInfo(module);

        IEnumerable<IAssemblyInfo<ICorDebugAssembly, ICorDebugModule>> IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>
            .GetAllAssemblies() => base.GetAllObjectsInfo();

        bool IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>.RemoveAssemblyInfo(ICorDebugAssembly assembly) =>
            base.RemoveObjectInfo(assembly);

        /// <summary>
        /// The COM assembly object serves as its own key, so a lookup matches only by that object's
        /// equality.
        /// </summary>
        protected override ICorDebugAssembly GetKey(ICorDebugAssembly obj) => obj;

        protected override CorAssemblyInfo CreateObjectInfo(Lifetime lifetime, ICorDebugAssembly assembly)
        {
            var corAssemblyInfo = new CorAssemblyInfo(lifetime, Session, this, assembly);
            // Wiring the handler here means every assembly info produced through this holder can
            // report the core library.
            corAssemblyInfo.CorLibLoaded += OnCorLibLoaded;
            return corAssemblyInfo;
        }

        private void OnCorLibLoaded(IModuleInfo<ICorDebugModule> moduleInfo)
        {
            if (!moduleInfo.IsCorLib)
                throw new ArgumentException();

            // A repeated report only logs a warning; the later module still replaces the earlier
            // one.
            if (CorLib != null)
                Session.Logger.Warn($"CorLib for {AppDomain.GetName()} already loaded");

            CorLib = moduleInfo;
        }

        IEnumerable<IModuleInfo<ICorDebugModule>> IAppDomainInfo<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule>
            .GetAllModules() => GetAllModules();

        public IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(string attributeFullName) =>
            myAssemblyAttributeCollector.GetAttributes(
                attributeFullName,
                GetAllModules().ToArray());

        IEnumerable<IModuleInfo> IAppDomainInfo.GetAllModules() => GetAllModules();

        public IEnumerable<CorModuleInfo> GetAllModules() =>
            GetAllAssemblies().SelectMany(x => x.GetAllModules());
    }
}
