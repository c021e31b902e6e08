/*
 * Adds delegate queries to the Soft debugger object role by reading the runtime's delegate fields:
 * the invoked method, the target and the array of combined delegates. The method is obtained
 * through a FetchedCachedValue and reused by GetDelegateMethodSymbolsInfo. That method maps it to
 * a module and asks the module's symbols for one source document and a start position. Failures
 * there are logged and returned as null instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.DelegateSubscribers;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.Values.ValueRoles
{
  public class SoftDelegateValueRole : SoftObjectValueRole, IDelegateValueRole<Value>
  {
    private readonly FetchedCachedValue<IMetadataMethodLite> myMethodCachedValue;
    private readonly ILogger myLogger = Logger.GetLogger<SoftDelegateValueRole>();


    public SoftDelegateValueRole(IValueReference<Value> valueReference, IReifiedType reifiedType,
      IValueFetchOptions creationOptions,
      IMetadataLiteInvocator<Value> invocator, IValueRoleFactory<Value> valueRoleFactory)
      : base(valueReference, reifiedType, creationOptions,
        invocator, valueRoleFactory)
    {
      myMethodCachedValue = new FetchedCachedValue<IMetadataMethodLite>(options =>
        this.GetDelegateMethodPropertyAsMetadata(options, valueRole =>
        {
          // Prefers the method_info field; when it is null, the public Method property is read
          // instead, and a missing property fails the assertion.
          var delegateFieldReference = valueRole.GetInstanceFieldReference("method_info");
          var reference = delegateFieldReference.IsNull(options)
            ? valueRole.GetInstancePropertyReference("Method")
              .AssertNotNull("Unable to find Method property on System.Delegate")
            : (IValueReference<Value>)delegateFieldReference;
          return reference.AsObject(options);
        }));
    }

    public IMetadataMethodLite GetMethodPropertyAsMetadata(IValueFetchOptions options) =>
      myMethodCachedValue.Get(options);

    public int GetBoundedDelegatesCount(IValueFetchOptions options)
    {
      var delegatesMirrorsReferences = this.GetInstanceFieldReference("delegates");

      // A null delegates field means a single delegate that is not combined, counted as 1;
      // otherwise the count is the array's first dimension, for example 3 for a delegate combined
      // from three handlers.
      return delegatesMirrorsReferences.IsNull(options)
        ? 1
        : delegatesMirrorsReferences.AsArray(options).Dimensions[0];
    }

    public IEnumerable<IDelegateValueRole<Value>> GetBoundedDelegates(IValueFetchOptions options)
    {
      return this.GetSubscribers("delegates", options);
    }

    public IObjectValueRole<Value> GetTarget(IValueFetchOptions options)
    {
      var target = this.GetInstanceFieldReference("m_target");
      // A null m_target yields null instead of a role.
      return !target.IsNull(options) ? target.AsObject(options) : null;
    }

    public bool HasDelegateMethodSymbolsInfo(IValueFetchOptions options, ILogger logger)
    {
      // A combined delegate has no single method to navigate to; for a single delegate, symbol
      // info is reported only when original_method_info is null.
      if (GetBoundedDelegatesCount(options) > 1) return false;

      var originalDelegate = this.GetInstanceFieldReference("original_method_info");
      return originalDelegate.IsNull(options);
    }

    public DelegateSourceInfo? GetDelegateMethodSymbolsInfo(IValueFetchOptions evaluationOptions,
      IDebuggerSession session)
    {
      DelegateSourceInfo? TryGetSymbols([NotNull] IModuleInfo moduleInfo, SymbolsSourceType symbolsType,
        IMetadataMethodLite method)
      {
        var managedSymbolMethod = moduleInfo.Symbols.GetMethod(method.MetadataToken, symbolsType);
        if (managedSymbolMethod == null)
          return null;
        // If the method spans several documents, SingleOrDefault throws, and the outer catch logs
        // it and returns null; no document at all gives null directly.
        var suitableDocument = managedSymbolMethod.Documents.SingleOrDefault();
        if (suitableDocument == null)
          return null;
        var sourceFile = suitableDocument.Url.ResolveUserPathOrConvertUrl();
        // A resolved path that is missing on disk gives null, which lets the caller fall back to
        // the next symbol source.
        if (!sourceFile.Exists())
          return null;
        var coords =
          MethodCoords.Create(managedSymbolMethod);
        return new DelegateSourceInfo(sourceFile.Path, coords.StartLine,
          coords.StartColumn, suitableDocument.Origin);
      }

      try
      {
        var soft = (SoftDebuggerSession)session;
        var metadataMethod = this.GetMethodPropertyAsMetadata(evaluationOptions)
          .AssertNotNull("In case method of delegate is null CanNavigate method should return false");
        //some async methods are compiled in wrapping lambdas.
        metadataMethod = DelegateUtils.ReturnMoveNextIfAsyncLambda(metadataMethod);
        SoftDebuggerModuleInfo symbolicModule;
        // A Soft method mirror gives its module directly. A Jet metadata method is matched to the
        // first module whose assembly full name equals its own. Any other metadata kind is an
        // error.
        if (!(metadataMethod is SoftMetadataMethodMirrorLite softMethod))
        {
          if (!(metadataMethod is JetMetadataMethodLite jetMethod))
            throw new InvalidOperationException("Unknown method metadata");
          symbolicModule = soft.AppDomainsManager.GetAllModules().FirstOrDefault(x =>
            jetMethod.Method.Assembly?.AssemblyName?.FullName is { } assemblyName &&
            assemblyName == x.Module.Assembly.Metadata?.FullName);
        }
        else
        {
          symbolicModule = soft.AppDomainsManager.GetOrCreateModuleInfo(softMethod.MethodMirror.DeclaringType.Module);
        }

        // When no module matches, the exception thrown here is caught below and reported as null.
        if (symbolicModule == null)
          throw new InvalidOperationException("Unable to get module info of " + metadataMethod.Name + " method");

        // Best-quality symbols are tried first; the code falls back to the second symbol source
        // only if they yield no usable source.
        var bestQualitySourceInfo = TryGetSymbols(symbolicModule, SymbolsSourceType.BestQuality, metadataMethod);
        if (bestQualitySourceInfo != null) return bestQualitySourceInfo;
        // Critical Condition: It's a decompiled method.
        var managedSymbolMethod = symbolicModule.Symbols
          .GetMethod(metadataMethod.MetadataToken, SymbolsSourceType.Decompiled)
          .AssertNotNull("Cannot get decompiled method symbols");
        var coords = MethodCoords.Create(managedSymbolMethod);
        // Unlike the first attempt, this path takes the document's OriginUrl without resolving it
        // or checking that the file exists, and it requires exactly one document.
        var document = managedSymbolMethod.Documents.Single();
        return new DelegateSourceInfo(document.Url.OriginUrl, coords.StartLine, coords.StartColumn,
          document.Origin);
      }
      catch (Exception e)
      {
        // Any failure, including a failed assertion, is logged as a warning and returned as no
        // source info.
        myLogger.Warn(e);
        return null;
      }
    }
  }
}
