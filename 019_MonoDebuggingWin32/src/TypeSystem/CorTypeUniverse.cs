/*
 * Resolves type names against a debuggee app domain and wraps the results as CorReifiedType
 * instances. A lookup runs the parsed type through ToRealMetadataTransformer, which rebuilds
 * arrays, pointers and references. For each class it searches candidate modules in order: the
 * declaring assembly, a priority module, corlib, and then, when asked, every other module.
 * Unqualified names use the current frame's module as the priority module, and lookups by full
 * name search all modules. Any failure during the transform becomes null, and a set of initialized
 * ICorDebugType objects backs the base class's initialization checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Tools;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;

namespace Mono.Debugging.Win32.TypeSystem {
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorTypeUniverse : TypeUniverseBase<ICorValue> {
    [Injected]
    public CorAppDomainsManager AppDomainsManager { get; protected internal set; }

    [Injected]
    public CorDebuggerSession Session { get; protected internal set; }

    public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(
      ulong appDomainId,
      IMetadataType parsedTypeName
    ) {
      // Throws rather than returning null when the id is unknown; this path uses no priority
      // module and does not search all modules.
      var appDomainInfo = AppDomainsManager.GetAppDomainInfoById(appDomainId)
                          ?? throw new InvalidOperationException(
                            $"App domain {appDomainId} is not loaded");

      var metadataType = GetType(appDomainInfo, parsedTypeName, null);
      return metadataType == null ? null : JetMetadataToLite.ToLite(metadataType);
    }

    public override IMetadataTypeLite GetTypeByFullName(IStackFrame frame, string fullName) {
      // Full names are searched across every module of the app domain, not only the declaring,
      // priority and corlib modules.
      return GetTypeByParsedName(frame, TypeNamesUtil.ParseTypeName(fullName), true);
    }

    public override IMetadataTypeLite GetTypeByAssemblyQualifiedName(
      IStackFrame frame,
      IMetadataType parsedTypeName
    ) {
      return GetTypeByParsedName(frame, parsedTypeName);
    }

    private IMetadataTypeLite GetTypeByParsedName(
      IStackFrame frame,
      IMetadataType parsedTypeName,
      bool searchInAllModules = false
    ) {
      ulong appDomainId = IStackFrameEx.GetAppDomainId(frame);
      var appDomainInfo = AppDomainsManager.GetAppDomainInfoById(appDomainId)
                          ?? throw new InvalidOperationException(
                            $"App domain {appDomainId} is not loaded");

      // For a name without assembly qualification, the module of the frame's current function
      // becomes the priority module; a qualified name is looked up with none.
      if (StringUtil.IsNullOrEmpty(parsedTypeName.AssemblyQualification)) {
        ICorDebugModule module = CallStacks.StackFrameEx.CorFrame(frame).GetFunction().GetModule();
        CorModuleInfo priorityModuleToSearch = AppDomainsManager.GetOrCreateModuleInfo(module);

        IMetadataType metadataType = GetType(appDomainInfo, parsedTypeName, priorityModuleToSearch, searchInAllModules);
        return metadataType == null ? null : JetMetadataToLite.ToLite(metadataType);
      }

      IMetadataType parsedType = GetType(appDomainInfo, parsedTypeName, null, searchInAllModules);
      return parsedType == null ? null : JetMetadataToLite.ToLite(parsedType);
    }

    [CanBeNull]
    private IMetadataType GetType(
      CorAppDomainInfo appDomainInfo,
      IMetadataType parsedTypeName,
      [CanBeNull] CorModuleInfo priorityModuleToSearch,
      bool searchInAllModules = false
    ) {
      // Any exception from the transform, including the one CreateClass throws when no module has
      // the type, is traced and turned into null.
      try {
        return Tools.MetadataUtil.Transform(
          parsedTypeName,
          new ToRealMetadataTransformer(
            appDomainInfo,
            priorityModuleToSearch,
            Logger,
            searchInAllModules));
      }
      catch (Exception e) {
        Logger.Trace($"Type {parsedTypeName.FullName} is not found: {e.Message}");
        return null;
      }
    }

    /// <summary>
    /// Holds the ICorDebugType objects marked as initialized; entries are added and never removed
    /// in this class.
    /// </summary>
    private readonly HashSet<ICorDebugType> myInitializedTypes = new HashSet<ICorDebugType>();

    public override Mono.Debugging.TypeSystem.IReifiedType GetReifiedType(
      ulong appDomain,
      IMetadataTypeLite metadataType
    ) {
      var appDomainInfo =
        AppDomainsManager.GetAppDomainInfoById(appDomain)
        ?? throw new InvalidOperationException($"AppDomain {appDomain} is not loaded");

      // The cast assumes Jet-backed lite metadata; the runtime type is built in that app domain
      // from the metadata type.
      ICorDebugType type =
        CorMetadataUtil.ConstructCorType(
          ((JetMetadataTypeLite)metadataType).MetadataType,
          appDomainInfo.AppDomain,
          Session,
          null);

      // A new CorReifiedType is created on each call; nothing is cached here.
      return new CorReifiedType(metadataType, type, this, ValueServices, Invocator, DebuggingHelper);
    }

    /// <summary>The reified type of a full name in the frame's app domain (see GetTypeByFullName); null when no module has it.</summary>
    [CanBeNull]
    public IReifiedType GetReifiedType(IStackFrame frame, string fullName) {
      var metadataType = GetTypeByFullName(frame, fullName);
      return metadataType == null ? null : GetReifiedType(IStackFrameEx.GetAppDomainId(frame), metadataType);
    }

    protected override bool IsTypeInitialized(IReifiedType reifiedType) {
      // The cast throws for reified types of any other class.
      var corReifiedType = (CorReifiedType)reifiedType;
      return myInitializedTypes.Contains(corReifiedType.CorType);
    }

    protected override void MarkTypeInitialized(IReifiedType reifiedType) {
      var corReifiedType = (CorReifiedType)reifiedType;
      myInitializedTypes.Add(corReifiedType.CorType);
    }

    /// <summary>
    /// Builds the reified type straight from a runtime type, reading its metadata through the
    /// session; CorReifiedType.Base uses this for base types.
    /// </summary>
    internal CorReifiedType GetReifiedType(ICorDebugType corDebugType) {
      IMetadataType typeInfo = CorMetadataUtil.GetMetadataType(corDebugType, Session);

      return new CorReifiedType(
        JetMetadataToLite.ToLite(typeInfo),
        corDebugType,
        this,
        ValueServices,
        Invocator,
        DebuggingHelper);
    }

    private class ToRealMetadataTransformer : MetadataTypeTransformerBase<IMetadataType> {
      private readonly CorAppDomainInfo myAppDomainInfo;
      [CanBeNull] private readonly CorModuleInfo myPriorityModuleToSearch;
      private readonly ILogger myLogger;
      private readonly bool mySearchInAllModules;

      public ToRealMetadataTransformer(
        CorAppDomainInfo appDomainInfo,
        [CanBeNull] CorModuleInfo priorityModuleToSearch,
        ILogger logger,
        bool searchInAllModules = false
      ) : base(EmptyArray<IMetadataType>.Instance, EmptyArray<IMetadataType>.Instance) {
        myAppDomainInfo = appDomainInfo;
        myPriorityModuleToSearch = priorityModuleToSearch;
        myLogger = logger;
        mySearchInAllModules = searchInAllModules;
      }

      protected override IMetadataType CreateArray(
        IMetadataType elementType,
        uint rank,
        int[] arrayTypeLBounds,
        uint[] arrayTypeSizes,
        IMetadataTypeModifier[] arrayTypeTypeModifiers,
        bool arrayTypePinned
      ) {
        // The factory is given sizes before lower bounds, the reverse of this method's parameter
        // order.
        return MetadataTypeFactory.CreateArrayType(
          elementType,
          rank,
          arrayTypeSizes,
          arrayTypeLBounds,
          arrayTypeTypeModifiers,
          arrayTypePinned);
      }

      protected override IMetadataType CreatePointer(
        IMetadataType underlyingType,
        IMetadataTypeModifier[] pointerTypeTypeModifiers,
        bool pointerTypePinned
      ) {
        return MetadataTypeFactory.CreatePointerType(
          underlyingType, pointerTypeTypeModifiers, pointerTypePinned);
      }

      protected override IMetadataType CreateReference(
        IMetadataType underlyingType,
        IMetadataTypeModifier[] referenceTypeTypeModifiers,
        bool referenceTypePinned
      ) {
        // A null underlying type gives a null reference type instead of calling the factory.
        return underlyingType == null
          ? null
          : MetadataTypeFactory.CreateReferenceType(
            underlyingType, referenceTypeTypeModifiers, referenceTypePinned);
      }

      /// <summary>
      /// Yields modules lazily in search order. Later candidates are reached only if earlier ones
      /// lack the type, and that includes the corlib step, which throws when corlib is missing.
      /// </summary>
      private IEnumerable<CorModuleInfo> GetCandidateModules(IMetadataTypeInfo classInfo) {
        AssemblyNameInfo assemblyName = classInfo.DeclaringAssemblyName;
        CorModuleInfo assemblyModule = null;
        if (assemblyName != null) {
          // An exact assembly full-name match wins; if there is none, the first module with the
          // same simple name is used. For example, a reference to version 1.0 of an assembly still
          // finds a loaded version 2.0 of the same name.
          assemblyModule = myAppDomainInfo.GetAllModules().FirstOrDefault(info =>
              info.Metadata?.MetadataAssembly.AssemblyName?.FullName == assemblyName.FullName)
                           ?? myAppDomainInfo.GetAllModules().FirstOrDefault(info =>
                             info.Metadata?.MetadataAssembly.AssemblyName?.Name ==
                             assemblyName.Name);
          if (assemblyModule != null) yield return assemblyModule;
        }

        // The priority module may be the same as the assembly module, in which case it is searched
        // twice.
        if (myPriorityModuleToSearch != null) yield return myPriorityModuleToSearch;

        yield return myAppDomainInfo.CorLib as CorModuleInfo
                     ?? throw new InvalidOperationException(
                       $"CorLib is not found in app domain {myAppDomainInfo.Id}");

        // The extra pass skips the assembly match and corlib but may revisit the priority module.
        if (mySearchInAllModules) {
          foreach (CorModuleInfo moduleInfo in myAppDomainInfo.GetAllModules()
                     .Where(x => x != assemblyModule && !x.IsCorLib))
            yield return moduleInfo;
        }
      }

      [CanBeNull]
      private IMetadataTypeInfo TryGetRealType(
        [NotNull] CorModuleInfo corModuleInfo,
        [NotNull] IMetadataTypeInfo classInfo
      ) {
        var module = corModuleInfo.Module;
        // A module whose metadata is not loaded is skipped with a trace rather than failing the
        // search.
        if (corModuleInfo.Metadata == null) {
          myLogger.Trace($"Assembly {module.GetNameSafe()} has no loaded metadata");
          return null;
        }

        IMetadataTypeInfo realTypeInfo =
          corModuleInfo.Metadata.MetadataAssembly.GetTypeInfoFromQualifiedName(
            classInfo.FullyQualifiedName);
        // A missing type comes back as UnresolvedTypeInfo, not null, so it is turned into null
        // here to let the next candidate be tried.
        if (realTypeInfo is UnresolvedTypeInfo) {
          myLogger.Trace(
            $"Type {classInfo.AssemblyQualifiedName} is not found is assembly {module.GetNameSafe()}");
          return null;
        }

        return realTypeInfo;
      }

      protected override IMetadataType CreateClass(
        IMetadataTypeInfo classInfo,
        IMetadataType[] genericTypeArguments
      ) {
        // The first candidate module holding the type wins, and the generic arguments are attached
        // unchanged.
        foreach (CorModuleInfo candidateModule in GetCandidateModules(classInfo)) {
          var realTypeInfo = TryGetRealType(candidateModule, classInfo);
          if (realTypeInfo != null)
            return MetadataTypeFactory.CreateClassType(
              realTypeInfo, genericTypeArguments, null, false);
        }

        // Reached only when every candidate misses; GetType catches this and returns null.
        throw new InvalidOperationException(
          $"Assembly that contains type {classInfo.AssemblyQualifiedName} is not found");
      }
    }
  }
}
