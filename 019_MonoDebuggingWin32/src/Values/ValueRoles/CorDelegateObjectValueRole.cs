/*
 * Exposes delegate internals to the debugger by reading the delegate object's private fields and
 * properties through value roles. The role class caches the invoked method's metadata and forwards
 * all other work to the static helper class, whose extension methods serve any delegate role. The
 * delegate count picks the path: a single delegate is read through its own fields, and a multicast
 * one through its invocation list or its Target property. Source lookup goes from method metadata
 * to the loaded module, matched by assembly full name, then to that module's symbols; any failure
 * on the way is logged and yields null.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Utils;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.DelegateSubscribers;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.TypeSystem;
using IReifiedType = Mono.Debugging.TypeSystem.IReifiedType;

namespace Mono.Debugging.Win32.Values.ValueRoles
{
  public class CorDelegateObjectValueRole : CorObjectValueRole, IDelegateValueRole<ICorValue>
  {
    private readonly ILogger myLogger = Logger.GetLogger<CorDelegateObjectValueRole>();

    /// <summary>
    /// Filled on first request by the factory built in the constructor and reused afterwards
    /// through FetchedCachedValue.
    /// </summary>
    private readonly FetchedCachedValue<IMetadataMethodLite> myCachedMethodMetadata;

    public CorDelegateObjectValueRole(IValueReference<ICorValue> valueReference,
      CorReifiedType reifiedType, IValueFetchOptions creationOptions,
      IMetadataLiteInvocator<ICorValue> invocator, IValueRoleFactory<ICorValue> roleFactory)
      : base(valueReference, reifiedType, creationOptions, invocator, roleFactory)
    {
      // The _methodBase field comes first; AsObjectSafe can give null there, and then the public
      // Method property is read instead. NotNull throws only when the field or property itself
      // cannot be found, not when its value is null.
      myCachedMethodMetadata = new FetchedCachedValue<IMetadataMethodLite>(options => this.GetDelegateMethodPropertyAsMetadata(options, valueRole =>
          valueRole.GetInstanceFieldReference("_methodBase", true)
            .NotNull("Can't find a _methodBase field on Delegate").AsObjectSafe(options)
          ?? valueRole.GetInstancePropertyReference("Method", true)
            .NotNull("Can't find a Method property on Delegate").AsObject(options)));
    }

    public IMetadataMethodLite GetMethodPropertyAsMetadata(IValueFetchOptions valueFetchOptions)
    {
      return this.myCachedMethodMetadata.Get(valueFetchOptions);
    }

    public int GetBoundedDelegatesCount(IValueFetchOptions options)
    {
      return CorDelegateUtils.GetBoundedDelegatesCount(this, options);
    }

    public IEnumerable<IDelegateValueRole<ICorValue>> GetBoundedDelegates(IValueFetchOptions options)
    {
      return CorDelegateUtils.GetBoundedDelegates(this, options);
    }

    public IObjectValueRole<ICorValue> GetTarget(IValueFetchOptions options)
    {
      return CorDelegateUtils.GetTarget(this, options);
    }

    public bool HasDelegateMethodSymbolsInfo(IValueFetchOptions options, ILogger logger)
    {
      return CorDelegateUtils.HasDelegateMethodSymbolsInfo(this, options, logger);
    }

    public DelegateSourceInfo? GetDelegateMethodSymbolsInfo(IValueFetchOptions evaluationOptions,
      IDebuggerSession session)
    {
      // A null result from the cache means the method is unknown, so no source info is attempted.
      IMetadataMethodLite metadataMethodLite = GetMethodPropertyAsMetadata(evaluationOptions);
      if (metadataMethodLite is null)
        return null;

      return CorDelegateUtils.GetDelegateMethodSymbolsInfo(metadataMethodLite, session, myLogger);
    }
  }
  
  public static class CorDelegateUtils
  {
    public static int GetBoundedDelegatesCount(
      [NotNull] this IDelegateValueRole<ICorValue> delegateValueRole, [NotNull] IValueFetchOptions options)
    {
      // The field is read as a native-sized integer and narrowed to int.
      var count = ((System.IntPtr)delegateValueRole.GetInstanceFieldReference("_invocationCount", true)
        .AsPrimitive(options).GetPrimitive()).ToInt32();
      // A stored count of zero is reported as one, so a delegate whose field holds 0 counts as 1
      // and one holding 3 counts as 3.
      if (count == 0)
        return 1;
      return count;
    }
    
    [NotNull]
    public static IEnumerable<IDelegateValueRole<ICorValue>> GetBoundedDelegates(
      [NotNull] this IDelegateValueRole<ICorValue> delegateValueRole, [NotNull] IValueFetchOptions options) =>
      delegateValueRole.GetSubscribers<ICorValue>("_invocationList", options);

    [CanBeNull]
    public static IObjectValueRole<ICorValue> GetTarget(
      [NotNull] this IDelegateValueRole<ICorValue> delegateValueRole, [NotNull] IValueFetchOptions options)
    {
      IValueReference<ICorValue> targetValueReference;
      // With one delegate its fields are read directly; with more, the Target property supplies
      // the value.
      if (delegateValueRole.GetBoundedDelegatesCount(options) == 1)
      {
        // A nonzero _methodPtrAux makes the method return null before _target is read.
        if (delegateValueRole.GetInstanceFieldReference("_methodPtrAux", true)
              .AsPrimitive(options).GetPrimitive<System.IntPtr>() != System.IntPtr.Zero)
          return null;
                    
        targetValueReference = delegateValueRole.GetInstanceFieldReference("_target", true)
                               .NotNull("Unable to find \"_target\" field on the delegate");
      }
      else
      {
        targetValueReference = delegateValueRole.GetInstancePropertyReference("Target", true)
                               .NotNull("Unable to find \"Target\" property on the delegate");
      }

      // A target that reads as null yields null instead of an object role.
      if (!targetValueReference.IsNull(options))
        return targetValueReference.AsObject(options);
      return null;
    }

    public static bool HasDelegateMethodSymbolsInfo([NotNull] this IDelegateValueRole<ICorValue> delegateValueRole,
      [NotNull] IValueFetchOptions options, [NotNull] ILogger logger)
    {
      int boundDelegatesCount = delegateValueRole.GetBoundedDelegatesCount(options);
      // When several delegates are combined, the method reports no navigable source.
      if (boundDelegatesCount > 1)
        return false;

      IObjectValueRole<ICorValue> delegateMethodValueRole = delegateValueRole
        .GetInstanceFieldReference("_methodBase", true)
        .NotNull("Unable to find \"_methodBase\" field on System.Delegate")
        .AsObjectSafe(options);

      // An unreadable _methodBase is not treated as a failure: the method warns and still answers
      // true.
      if (delegateMethodValueRole is null)
      {
        logger.Warn("_methodBase field is null on System.Delegate, supposing that we could navigate");
        return true;
      }

      // Only a method object whose type is the nested RTDynamicMethod type answers false; a null
      // Type compares unequal and so answers true.
      return delegateMethodValueRole.Type?.FullName != "System.Reflection.Emit.DynamicMethod+RTDynamicMethod";
    }

    public static DelegateSourceInfo? GetDelegateMethodSymbolsInfo([NotNull] this IMetadataMethodLite methodMetadata,
      [NotNull] IDebuggerSession session, [NotNull] ILogger logger)
    {
      try
      {
        // Symbol lookup runs on the method that DelegateUtils.ReturnMoveNextIfAsyncLambda returns,
        // not necessarily the one passed in.
        IMetadataMethodLite metadataMethodLite = DelegateUtils.ReturnMoveNextIfAsyncLambda(methodMetadata);

        // A missing assembly throws inside the try, so it ends as a logged warning and a null
        // result.
        var assemblyName = (metadataMethodLite.DeclaringType.Assembly
                           ?? throw new System.ArgumentException(
                             $"Can't get info about assembly on ${metadataMethodLite.DeclaringType.FullName} type")).FullName;
        CorModuleInfo corModuleInfo = FindModule(session, assemblyName)
          .NotNull($"Can't find a loaded assembly with fullname {assemblyName}");

        uint methodToken = metadataMethodLite.MetadataToken;
        IManagedSymbolMethod symbolMethod = GetManagedSymbolsMethod(session, corModuleInfo.Module, methodToken);
        // Single throws when the method has zero or several documents; that case is also caught
        // below and gives null.
        IManagedSymbolDocument symbolDocument = symbolMethod.Documents.Single();
        MethodCoords coords = MethodCoords.Create(symbolMethod);

        return new DelegateSourceInfo(
          DebugPathsUtils.ResolveUserPathOrConvertUrl(symbolDocument.Url).Path,
          coords.StartLine,
          coords.StartColumn,
          symbolDocument.Origin
        );
      }
      catch (System.Exception e)
      {
        // Every exception in the lookup, including the deliberate throws above, is logged and
        // turned into a null result.
        logger.Warn(e);
      }

      return null;
    }

    [NotNull]
    private static IManagedSymbolMethod GetManagedSymbolsMethod([NotNull] IDebuggerSession session,
      [NotNull] ICorDebugModule module, uint methodToken)
    {
      // The session must be a CorDebuggerSession; another session type makes the cast throw.
      IModuleSymbols moduleSymbols = ((CorDebuggerSession)session).GetModuleSymbols(module);

      // External symbols are accepted only when they give exactly one document whose resolved path
      // exists on disk; SingleOrDefault throws if there are several.
      IManagedSymbolMethod managedReadonlySymbolMethod =
        moduleSymbols?.GetMethod(methodToken, SymbolsSourceType.External);
      if (managedReadonlySymbolMethod != null)
      {
        IManagedSymbolDocument? symbolDocument = managedReadonlySymbolMethod.Documents.SingleOrDefault();
        if (symbolDocument != null && symbolDocument.Url.ResolveUserPathOrConvertUrl().Exists())
          return managedReadonlySymbolMethod;
      }

      // JIT-optimized symbols serve as the fallback and are returned without a document check.
      IManagedSymbolMethod jitillumSymbolMethod = moduleSymbols?.GetMethod(methodToken, SymbolsSourceType.JitOptimized);
      if (jitillumSymbolMethod != null)
        return jitillumSymbolMethod;

      // Reached when the module has no symbols or neither source has the method token.
      throw new System.InvalidOperationException();
    }

    [CanBeNull]
    private static CorModuleInfo FindModule([NotNull] IDebuggerSession session, string assemblyFullName)
    {
      // Modules without a full name are skipped, and names are matched ordinally; the first match
      // gives null if it is not a CorModuleInfo.
      return session.AppDomainsManager.GetAllModules()
        .FirstOrDefault(x => x.GetFullName()?.Equals(assemblyFullName, System.StringComparison.Ordinal) ?? false) as
        CorModuleInfo;
    }
  }
}
