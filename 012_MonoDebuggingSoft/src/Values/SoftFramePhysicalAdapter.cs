/*
 * Exposes one Soft debugger stack frame to the shared value layer: its arguments, visible locals,
 * this reference, generic arguments, containing type, module and app domain. Each value reference
 * it returns is built from the wrapped frame and the facade's role factory. App domain, managed
 * flag and both generic argument lists are computed on first use and then cached.
 * ScopeMatchesCurrentIP checks the method's hoisted local scopes against the frame's current IL
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.CallStacks;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.TypeSystem;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Soft.Values.ValueReferences;
using Mono.Debugging.TypeSystem;
using Debug = System.Diagnostics.Debug;

namespace Mono.Debugging.Soft.Values
{
  public class SoftFramePhysicalAdapter : IFramePhysicalAdapter<Value>
  {
    [NotNull] private readonly IStackFrame<StackFrame> myFrame;
    [NotNull] private readonly IValueServicesFacade<Value> myValueServicesFacade;
    [NotNull] private readonly SoftDebuggerSession mySession;

    /// <summary>
    /// The nullable fields here are lazy caches: null means not computed yet, and the matching
    /// property fills each one once.
    /// </summary>
    [CanBeNull] private IReadOnlyList<IReifiedType> myTypeGenericArguments;
    private readonly SoftTypeUniverse myTypeUniverse;
    [CanBeNull] private IReadOnlyList<IReifiedType> myMethodGenericArguments;
    [CanBeNull] private AppDomainMirror myAppDomain;
    /// <summary>
    /// A nullable bool lets a cached false differ from a value that has not been computed yet.
    /// </summary>
    [CanBeNull] private bool? myIsManaged;

    public IModuleInfo ModuleInfo => mySession.AppDomainsManager.GetOrCreateModuleInfo(myFrame.Frame.Method.DeclaringType.Module);

    [NotNull]
    public AppDomainMirror AppDomain => myAppDomain ?? (myAppDomain = myFrame.Frame.Domain);

    public int IP => myFrame.Frame.ILOffset;
    /// <summary>
    /// Not cached: each read asks the frame for its visible variables again.
    /// </summary>
    public int LocalVariableCount => myFrame.Frame.GetVisibleVariables().Count;
    public int ArgumentCount => myFrame.Frame.Method.GetParameters().Length;
    public ulong AppDomainId => (ulong)AppDomain.Id;
    public bool IsManaged => myIsManaged ?? (myIsManaged = GetIsManaged()).Value;

    private bool GetIsManaged()
    {
      return !myFrame.Frame.IsNativeTransition;
    }

    public IMetadataMethodLite Method =>
      MirrorsToLite.ToLite(myFrame.GetSoftFrame().Method);


    public SoftFramePhysicalAdapter(IStackFrame<StackFrame> frame,
      IValueServicesFacade<Value> valueServicesFacade,
      SoftDebuggerSession session)
    {
      myFrame = frame;
      myValueServicesFacade = valueServicesFacade;
      mySession = session;
      // The cast requires the facade's type universe to be a SoftTypeUniverse; otherwise
      // construction throws InvalidCastException.
      myTypeUniverse = (SoftTypeUniverse)myValueServicesFacade.TypeUniverse;
    }

    public IEnumerable<IValueReference<Value>> GetArguments()
    {
      foreach (var parameterInfo in myFrame.Frame.Method.GetParameters())
        yield return new SoftArgumentReference(myFrame, parameterInfo, myValueServicesFacade.RoleFactory);
    }

    [CanBeNull]
    public IValueReference<Value> GetThis()
    {
      // Static methods have no receiver, so callers get null instead of a reference.
      return myFrame.Frame.Method.IsStatic ? null : new SoftThisReference(myFrame, myValueServicesFacade.RoleFactory);
    }

    public IReadOnlyList<IReifiedType> TypeGenericArguments =>
      myTypeGenericArguments ?? (myTypeGenericArguments = GetTypeGenericArguments());

    private IReadOnlyList<IReifiedType> GetTypeGenericArguments()
    {
      // Each generic argument mirror of the declaring type is mapped through the type universe,
      // and the result is materialised into a list so the cache holds a fixed result.
      return myFrame.GetSoftFrame().Method.DeclaringType.GetGenericArgumentsSafe()
        .Select(m => myTypeUniverse.GetReifiedType(m)).ToList();
    }

    public IReadOnlyList<IReifiedType> MethodGenericArguments => myMethodGenericArguments ??
                                                                 (myMethodGenericArguments =
                                                                   GetMethodGenericArguments());

    private IReadOnlyList<IReifiedType> GetMethodGenericArguments()
    {
      return myFrame.GetSoftFrame().Method.GetGenericArgumentsSafe().Select(m => myTypeUniverse.GetReifiedType(m))
        .ToList();
    }

    public IReifiedType ContainingType => myTypeUniverse.GetReifiedType(myFrame.GetSoftFrame().Method.DeclaringType);

    public IEnumerable<IValueReference<Value>> GetLocalVariables()
    {
      foreach (var local in myFrame.Frame.GetVisibleVariables())
        yield return new SoftLocalVariableReference(myFrame, local, myValueServicesFacade.RoleFactory);
    }

    IEnumerable<IValueReference> IFramePhysicalAdapter.GetCompilerGeneratedVariables() =>
      GetCompilerGeneratedVariables();

    public IEnumerable<IValueReference<Value>> GetCompilerGeneratedVariables()
    {
      // Yields nothing, so both the typed and the interface versions return an empty sequence.
      yield break;
    }

    public bool ScopeMatchesCurrentIP(int fieldScopeIndex0Based)
    {
      var frame = myFrame.Frame;

      // Without a method there is nothing to check, so the field is treated as in scope.
      if (frame.Method is not { } method)
        return true;

      var moduleInfo = ((SoftDebuggerSession)myFrame.DebuggerSession).AppDomainsManager.GetOrCreateModuleInfo(method.DeclaringType.Module);

      // Only the best-quality symbols already loaded are consulted; if they have no hoisted scope
      // data, the answer is also true.
      var hoistedScopes = moduleInfo.Symbols.GetMethod((uint)method.MetadataToken, SymbolsSourceType.BestQualityLoaded)
        ?.StateMachineHoistedLocalScopes;

      if (hoistedScopes is null)
        return true;

      var scopes = hoistedScopes.Scopes;

      // An index past the scope table is not rejected; only a known scope whose bounds exclude the
      // offset gives false. Bounds are inclusive: for scope 10..20, offsets 10 and 20 match, but 9
      // and 21 do not.
      if (fieldScopeIndex0Based < scopes.Length)
      {
        var scope = scopes[fieldScopeIndex0Based];
        if (scope.StartOffset > frame.Location.ILOffset ||
            scope.EndOffset < frame.Location.ILOffset)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// These explicit implementations forward to the typed methods, so the non-generic interface
    /// sees the same references.
    /// </summary>
    IEnumerable<IValueReference> IFramePhysicalAdapter.GetArguments() => GetArguments();

    IEnumerable<IValueReference> IFramePhysicalAdapter.GetLocalVariables() => GetLocalVariables();

    IValueReference IFramePhysicalAdapter.GetThis() => GetThis();
  }
}
