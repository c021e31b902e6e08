/*
 * Resolves the method behind a delegate object found by heap inspection. The role reads through a
 * cached value whose fetch function tries each applicable retriever in order and keeps the first
 * non-null result; a retriever that throws is logged and counts as null. The SOS retriever reads
 * the delegate's method-pointer fields, follows the stub code in target memory to a ClrMD method,
 * and maps it back to module metadata by assembly path and tokens. The target-helper retriever,
 * for live .NET Core 5+ sessions, obtains a method info object through the debugging helper in a
 * chosen frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DelegateSubscribers;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.TasksView.Processors;
using Mono.Debugging.Client.Values.DelegateSubscribers;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Debugee;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Values.ValueRoles;
using COMException = System.Runtime.InteropServices.COMException;

namespace Mono.Debugging.Win32.HeapView.Delegates
{
  public class CorDelegateObjectHeapValueRole : CorObjectHeapRole, IDelegateValueRole<ICorValue>
  {
    /// <summary>
    /// Injected retrievers, tried in enumeration order. Only those whose IsApplicable returns true
    /// are used.
    /// </summary>
    private readonly IEnumerable<IHeapDelegateMethodMetadataRetriever> myMethodMetadataRetrievers;
    private readonly FetchedCachedValue<IMetadataMethodLite> myCachedMethodMetadata;
    private readonly ILogger myLogger = Logger.GetLogger<CorDelegateObjectHeapValueRole>();

    public CorDelegateObjectHeapValueRole(
      COR_TYPE_LAYOUT corTypeLayout,
      COR_TYPEID typeId,
      Win32.TypeSystem.CorReifiedType reifiedType,
      CorHeapValueReferenceBase valueReference,
      ICorDebugProcess5 corDebugProcess,
      IEnumerable<IHeapDelegateMethodMetadataRetriever> methodMetadataRetrievers,
      IValueFetchOptions creationOptions)
      : base(corTypeLayout, typeId, reifiedType, valueReference, corDebugProcess, creationOptions)
    {
      myMethodMetadataRetrievers = methodMetadataRetrievers;
      // The cache is built with RetrieveMethodInfo as its fetch function.
      // GetMethodPropertyAsMetadata reads through it.
      myCachedMethodMetadata = new FetchedCachedValue<IMetadataMethodLite>(RetrieveMethodInfo, null);
    }

    public IMetadataMethodLite GetMethodPropertyAsMetadata([NotNull] IValueFetchOptions valueFetchOptions) =>
      myCachedMethodMetadata.Get(valueFetchOptions);

    /// <summary>
    /// Counting bound delegates, enumerating them and looking up the target are all handed to
    /// CorDelegateUtils with this role as input.
    /// </summary>
    public int GetBoundedDelegatesCount([NotNull] IValueFetchOptions options) =>
      CorDelegateUtils.GetBoundedDelegatesCount(this, options);

    public IEnumerable<IDelegateValueRole<ICorValue>> GetBoundedDelegates([NotNull] IValueFetchOptions options) =>
      CorDelegateUtils.GetBoundedDelegates(this, options);

    public IObjectValueRole<ICorValue> GetTarget([NotNull] IValueFetchOptions options) =>
      CorDelegateUtils.GetTarget(this, options);

    public bool HasDelegateMethodSymbolsInfo([NotNull] IValueFetchOptions options, [NotNull] ILogger logger) =>
      CorDelegateUtils.HasDelegateMethodSymbolsInfo(this, options, logger);

    [CanBeNull]
    public DelegateSourceInfo? GetDelegateMethodSymbolsInfo([NotNull] IValueFetchOptions evaluationOptions, [NotNull] IDebuggerSession session)
    {
      // Returns null when no retriever yields method metadata. Otherwise the symbol lookup is done
      // by CorDelegateUtils against the session.
      var method = GetMethodPropertyAsMetadata(evaluationOptions);
      if (method == null)
        return null;

      return CorDelegateUtils.GetDelegateMethodSymbolsInfo(method, session, myLogger);
    }

    [CanBeNull]
    private IMetadataMethodLite RetrieveMethodInfo([NotNull] IValueFetchOptions options)
    {
      // LINQ is lazy, so retrievers are queried one at a time and the chain stops at the first
      // non-null result; later retrievers are never called. Gives null if none applies or all
      // fail.
      return myMethodMetadataRetrievers
        .Where(x => x.IsApplicable())
        .Select(metadataRetriever => RetrieveMethodMetadata(metadataRetriever, options))
        .Where(result => result != null)
        .FirstOrDefault();
    }

    private IMetadataMethodLite RetrieveMethodMetadata([NotNull] IHeapDelegateMethodMetadataRetriever retriever,
      [NotNull] IValueFetchOptions options)
    {
      try
      {
        return retriever.RetrieveMethodMetadata(this, options);
      }
      catch (Exception e) when (e is COMException or InterpreterException)
      {
        // COM and interpreter failures are logged as warnings, and the next retriever gets a
        // chance.
        myLogger.Warn(e,"Error during method metadata retrieval: {0}", (object) e);
      }
      catch (Exception e)
      {
        // Any other exception is logged as an error but is likewise swallowed, ending in a null
        // result for this retriever.
        myLogger.Error(e, $"Error during method metadata retrieval: {e}");
      }

      return null;
    }
  }

  [DebuggerSessionComponent(typeof (CorDebuggerType))]
  internal class SosHeapDelegateMethodMetadataRetriever : IHeapDelegateMethodMetadataRetriever
  {
    private readonly CorDebuggerSession myDebuggerSession;

    public SosHeapDelegateMethodMetadataRetriever(CorDebuggerSession debuggerSession)
    {
      myDebuggerSession = debuggerSession;
    }

    public IMetadataMethodLite RetrieveMethodMetadata(CorDelegateObjectHeapValueRole role,
      IValueFetchOptions options)
    {
      // Without a ClrMD runtime from the SOS host there is nothing to resolve, so null lets the
      // next retriever try.
      var runtime = myDebuggerSession.SosHost.GetRuntime();
      if (runtime == null)
        return null;

      // The _methodPtr field is tried first. _methodPtrAux is read only when the first yields no
      // method.
      var method = GetMethod(role, runtime, options, "_methodPtr") ?? GetMethod(role, runtime, options, "_methodPtrAux");
      return method == null ? null : GetMethodMetadata(method);
    }

    public bool IsApplicable()
    {
      var debuggeeRuntime = myDebuggerSession.DebugeeRuntime;
      if (debuggeeRuntime.IsDotNetFramework())
        return true;

      // Any .NET Framework qualifies. So does .NET Core up to version 6, including when that
      // version check is unsure.
      if (debuggeeRuntime.IsDotNetCoreUpTo(6) is TriState.Yes or TriState.Unsure)
        return true;

      return false;
    }

    [CanBeNull]
    private IMetadataMethodLite GetMethodMetadata([NotNull] Microsoft.Diagnostics.Runtime.ClrMethod method)
    {
      // The ClrMD method is mapped back to debugger metadata in steps. The module's assembly name
      // and app domain id pick an IModuleInfo, the type token picks the type, and the method token
      // picks the method within it.
      var methodModule = method.Type.Module;

      var assemblyPath = methodModule?.AssemblyName;
      if (assemblyPath == null)
        return null;

      int appDomainId = methodModule.AppDomain.Id;
      var module = GetModule((ulong)appDomainId, assemblyPath);
      var mod = module?.Metadata;

      if (mod == null)
        return null;

      var methodMetadataToken = method.MetadataToken;

      var methodTypeMetadataToken = method.Type.MetadataToken;
      var methodMetadataTypeInfo = mod.MetadataAssembly.GetTypeInfoFromToken(new JetBrains.Metadata.Access.MetadataToken((uint) methodTypeMetadataToken));
      // First throws if the type has no method with this token. That exception reaches the role's
      // catch-all and is logged as an error.
      return methodMetadataTypeInfo
        .GetMethods()
        .First(x => x.Token.Value == methodMetadataToken)
        .ToLite(methodMetadataTypeInfo.ToClassType());
    }

    [CanBeNull]
    private IModuleInfo GetModule(ulong appDomainId,[NotNull] string assemblyLocation)
    {
      // Returns null if the app domain is unknown, or if no module's full assembly path equals the
      // given location exactly.
      var appDomain = myDebuggerSession.AppDomainsManager.GetAppDomainInfoById(appDomainId);
      var allModules = appDomain?.GetAllModules();
      return allModules?.FirstOrDefault(x => x.AssemblyPath.FullPath == assemblyLocation);
    }

    [CanBeNull]
    private Microsoft.Diagnostics.Runtime.ClrMethod GetMethod(CorDelegateObjectHeapValueRole role,
      [NotNull] Microsoft.Diagnostics.Runtime.ClrRuntime runtime, [NotNull] IValueFetchOptions options, [NotNull] string fieldName)
    {
      var delegatePointer = GetMethodPointer(role, options, fieldName);
      if (delegatePointer == null)
        return null;

      // The field holds an address of stub code, not a method handle. FindAddress walks that stub
      // to a handle that GetMethodByHandle can resolve.
      var methodAddress = FindAddress(delegatePointer.Value.ToInt64(), runtime.DataTarget.DataReader);
      return runtime.GetMethodByHandle(methodAddress);
    }

    [CanBeNull]
    private IntPtr? GetMethodPointer([NotNull] CorDelegateObjectHeapValueRole role, [NotNull] IValueFetchOptions options, [NotNull] string fieldName)
    {
      // Returns null when the field is missing or cannot be read as a primitive.
      var methodProperty = role.GetInstanceFieldReference(fieldName, true);
      if (methodProperty == null)
        return null;

      var intPtrPrimitiveOptions = methodProperty.AsPrimitiveSafe(options);
      if (intPtrPrimitiveOptions == null)
        return null;

      return intPtrPrimitiveOptions.GetPrimitive<IntPtr>();
    }
    
    /// <summary>
    /// Starts from the delegate address plus the size of a call instruction. Example with 8-byte
    /// pointers: if the adjustment's low byte is 2, the pointer is read at stub + 2*8 + 2 + 1 =
    /// stub + 19; if the value's low byte is 3, 24 is added to that pointer to give the result.
    /// </summary>
    private static ulong FindAddress(long delegateAddress, [NotNull] Microsoft.Diagnostics.Runtime.IMemoryReader runtime)
    {
      var pointerSize = (ulong) runtime.PointerSize;
      
      const long callInstructionSize = 5;
      var delegateStubCodeAddress = Convert.ToUInt64(delegateAddress + callInstructionSize);

      // Only the low byte of each of these two reads is used below. Each is scaled by the pointer
      // size.
      runtime.ReadPointer(delegateStubCodeAddress + 1, out ulong eaxValue);
      runtime.ReadPointer(delegateStubCodeAddress + 2, out ulong eaxAdjustment);

      const int jmpOpcode = 1;
      ulong jmpIndex = ((eaxAdjustment & 0xff) * pointerSize) + 2 + jmpOpcode;
      ulong address = delegateStubCodeAddress + jmpIndex;
      
      ulong offset = ((eaxValue & 0xff) * pointerSize);
      
      runtime.ReadPointer(address, out var mtAddr);

      return mtAddr + offset;
    }
  }

  /// <summary>
  /// Retriever that obtains the delegate's method info object through the session's debugging
  /// helper, called in a selected frame.
  /// </summary>
  [DebuggerSessionComponent(typeof (CorDebuggerType))]
  internal class TargetHelperHeapDelegateMethodMetadataRetriever : IHeapDelegateMethodMetadataRetriever
  {
    private readonly CorDebuggerSession myDebuggerSession;
    private readonly BestFrameSelector myFrameSelector;
    private readonly IValueRoleFactory<ICorValue> myValueRoleFactory;

    public TargetHelperHeapDelegateMethodMetadataRetriever([NotNull] CorDebuggerSession debuggerSession,
      [NotNull] BestFrameSelector frameSelector, [NotNull] IValueRoleFactory<ICorValue> valueRoleFactory)
    {
      myDebuggerSession = debuggerSession;
      myFrameSelector = frameSelector;
      myValueRoleFactory = valueRoleFactory;
    }

    public IMetadataMethodLite RetrieveMethodMetadata(CorDelegateObjectHeapValueRole role,
      IValueFetchOptions options)
    {
      // The role turns the returned object into metadata. A lookup of app domain 1 is passed as
      // its app-domain source.
      return role.GetDelegateMethodPropertyAsMetadata(options,
        _ => GetMethodInfo(role, options),
        () => myDebuggerSession.AppDomainsManager.GetAppDomainInfoById(1));
    }

    public bool IsApplicable()
    {
      // Dump sessions are never applicable. Otherwise only a runtime that is definitely .NET Core
      // 5 or later qualifies; Unsure does not.
      if (myDebuggerSession.IsDumpDebug)
        return false;
      return myDebuggerSession.DebugeeRuntime.IsDotNetCoreAtLeast(5) is TriState.Yes;
    }

    [CanBeNull]
    private IObjectValueRole<ICorValue> GetMethodInfo([NotNull] CorDelegateObjectHeapValueRole role, [NotNull] IValueFetchOptions options)
    {
      // Without a frame chosen by BestFrameSelector there is no frame to pass to the helper, so
      // null is returned.
      var bestFrame = myFrameSelector.Select(comparer: null);
      if (bestFrame == null)
        return null;

      var value = ((CorDebuggingHelper) myDebuggerSession.DebuggingHelper).GetDelegateMethodInfo(bestFrame, role);

      return CreateObjectRole(value, bestFrame, options);
    }
    
    [NotNull]
    private IObjectValueRole<ICorValue> CreateObjectRole(
      [NotNull] ICorValue value,
      [NotNull] IStackFrame frame,
      [NotNull] IValueFetchOptions options)
    {
      // Wraps the helper's result as an object role. The role is typed by the value's exact
      // runtime type and anchored to the frame it came from.
      var exactType = value.Value.GetExactType();
      var corReifiedType = myDebuggerSession.TypeUniverse.GetReifiedType(exactType);
      var valueReference = new SimpleValueReference<ICorValue>(value, frame, myValueRoleFactory);
      return myValueRoleFactory.CreateObjectRole(valueReference, corReifiedType, options, false); 
    }
  }
}
