/*
 * Caches metadata for each debuggee module in the session. It also derives two things from that
 * metadata: a table of each module's extension methods, and a set of namespaces declaring
 * extension methods for each AppDomain. Both dictionaries are guarded by the base class's
 * MetadataLock. The namespace sets are filled only as a side effect of building module tables, so
 * a domain's set covers just the modules whose table has been requested. Calls after the lifetime
 * ends log an error and return null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Tools;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using JetBrains.Annotations;
using System.Runtime.InteropServices;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util.Concurrency;

namespace Mono.Debugging.Win32 {
  /// <summary>
  /// Contains metadata storage for the current debugger session
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class ModuleMetadataStorage : MetadataStorage<ICorDebugModule>, IModuleMetadataStorage {
    /// <summary>
    /// A null entry is cached for a module without metadata, so building is not retried for it.
    /// </summary>
    private readonly Dictionary<ICorDebugModule, MethodTable> myMethodTables =
      new Dictionary<ICorDebugModule, MethodTable>();

    /// <summary>
    /// One set is shared by all modules loaded in the same AppDomain.
    /// </summary>
    private readonly Dictionary<ICorDebugAppDomain, HashSet<string>> myAppDomainExMethodNamespaces =
      new Dictionary<ICorDebugAppDomain, HashSet<string>>();
    
    public ModuleMetadataStorage([NotNull] ILogger logger, Lifetime lifetime, CorDebuggerSession session) : base(logger, lifetime, EqualityComparer<ICorDebugModule>.Default, session) { }

    protected override string GetModulePathImpl(ICorDebugModule module) {
      return module.GetNameSafe();
    }

    protected override MetadataToken GetModuleMetadataTokenImpl(ICorDebugModule module) {
      return CorMetadataUtil.GetMetadataToken(module);
    }

    protected override MetadataHolder GetMetadataFromMemoryImpl(ICorDebugModule module)
    {
      // Reads the raw metadata blob straight from debuggee memory and copies dwSize bytes into a
      // managed array. A size above int range would not survive the cast.
      var metaDataTables = module.GetMetadataInterface<IMetaDataTables2>();
      IntPtr pStart;
      uint dwSize;
      HResultsEx.AssertSucceeded(metaDataTables.GetMetaDataStorage(out pStart, out dwSize), $"{nameof(metaDataTables)}.{nameof(metaDataTables.GetMetaDataStorage)}");
      var dllBytes = new byte[dwSize];
      Marshal.Copy(pStart, dllBytes, 0, (int) dwSize);
      return new MetadataHolder(dllBytes, false);
    }
    
    /// <summary>
    /// Returns metadata assembly for module
    /// </summary>
    public IMetadataAssemblyInternals GetMetadataForModule(ICorDebugModule module) {
      var metadata = GetModuleMetadata(module);
      // Returns null when either the metadata or its assembly is unavailable.
      return metadata?.MetadataAssembly?.Internals;
    }
    
    public MethodTable GetMethodTableForModule(ICorDebugModule module) {
      if (!Lifetime.IsAlive) {
        Logger.Error("Called GetMetadataForModule, but ModuleMetadataStorage lifetime already terminated");
        return null;
      }

      // Fast path: a hit under the read lock avoids both fetching metadata and taking the write
      // lock.
      using (MetadataLock.UsingReadLock()) {
        if (myMethodTables.TryGetValue(module, out var methodTable))
          return methodTable;
      }

      // Acquiring of the module metadata should not be called with myMetadataLock lock,
      // inverse lock acquiration order (use module metadata first and then module metadata storage) 
      // is responsible to cause any execution deadlines including process exit
      var metadata = GetModuleMetadata(module);
      using (MetadataLock.UsingWriteLock()) {
        // Checked again under the write lock, because another thread may have built the table
        // after the read lock was released.
        if (myMethodTables.TryGetValue(module, out var methodTable))
          return methodTable;

        Logger.Trace($"Extensions table for module {module.GetNameSafe()} not found in cache. Trying to build");
        methodTable = (metadata == null) ? null : BuildExtensionsTable(metadata.MetadataAssembly, module);
        myMethodTables[module] = methodTable;
        return methodTable;
      }
    }

    public ISet<string> GetExtensionMethodNamespacesForAppDomain(ICorDebugAppDomain appDomain) {
      if (!Lifetime.IsAlive) {
        Logger.Error("Called GetMetadataForModule, but ModuleMetadataStorage lifetime already terminated");
        return null;
      }

      // A write lock is needed because the lookup may insert a new set.
      using (MetadataLock.UsingWriteLock()) {
        return GetOrCreateExMethodNamespacesForAppDomain(appDomain);
      }
    }

    private MethodTable BuildExtensionsTable(IMetadataAssembly metadataAssembly, ICorDebugModule module) {
      MethodTable result = new MethodTable();

      foreach (var type in metadataAssembly.GetTypes()) {
        // Only non-generic types that are both sealed and abstract are scanned, which is how C#
        // static classes, the only hosts of extension methods, appear in metadata.
        if (!type.IsSealed || !type.IsAbstract || type.TypeParameters.Length != 0)
          continue;

        var typeMethods = type.GetMethods();

        var namespaces = GetOrCreateExMethodNamespacesForAppDomain(module.GetAssembly().GetAppDomain());

        foreach (var method in typeMethods) {
          if (!method.IsExtensionMethod())
            continue;

          result.ExtensionMethods.Add(method.Name, method);
          // Records the namespace of each extension method so that evaluation in this AppDomain
          // can know which namespaces supply extension methods.
          namespaces.Add(method.DeclaringType.NamespaceName);
        }
      }
      return result;
    }

    /// <summary>
    /// Callers must hold the write lock, since this may add to the dictionary.
    /// </summary>
    private ISet<string> GetOrCreateExMethodNamespacesForAppDomain(ICorDebugAppDomain appDomain) {
      if (myAppDomainExMethodNamespaces.TryGetValue(appDomain, out var namespaces))
        return namespaces;

      namespaces = new HashSet<string>();
      myAppDomainExMethodNamespaces[appDomain] = namespaces;
      return namespaces;
    }
  }
}
