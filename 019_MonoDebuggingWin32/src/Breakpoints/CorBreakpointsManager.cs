/*
 * Turns client breakpoints into CLR debugging API breakpoints for one session. A line breakpoint
 * goes at a sequence point's IL offset, in a function found by token, after an optional
 * de-optimization. A method breakpoint resolves the type by CLR name in module metadata and places
 * one function breakpoint per overload with that name. A catchpoint gets a binding that does not
 * depend on any module. Each failure becomes an InsertionResult whose message
 * HandleBreakpointFailure builds from the HRESULT. When a breakpoint is hit, GetBreakpoint maps
 * the native breakpoint back to the client breakpoint, and ShouldContinueOnBreakpoint hands the
 * decision to the shared break-event rules.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using Debugger.Common.SymReaders;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.CorFunctionDeOptimizer;
using Mono.Debugging.Win32.Threads;
using SymbolsSourceType = Debugger.Common.SymbolsSourceType;

namespace Mono.Debugging.Win32.Breakpoints;

/// <summary>
/// All constructor arguments except the de-optimizer are passed to the generic base manager.
/// </summary>
[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorBreakpointsManager(
  ILogger logger,
  Lifetime lifetime,
  [NotNull] IAppDomainsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule> appDomainsManager,
  [NotNull] CorDebuggerSession session,
  [NotNull] HeuristicPathResolver heuristicPathResolver,
  [NotNull] ICorFunctionDeOptimizer corFunctionDeOptimizer)
  : BreakpointsManager<ICorDebugAppDomain, ICorDebugAssembly, ICorDebugModule, ICorDebugType>(logger, lifetime,
    appDomainsManager, session, heuristicPathResolver)
{
  /// <summary>
  /// Called on each line breakpoint's function before its IL code is fetched.
  /// </summary>
  private ICorFunctionDeOptimizer myCorFunctionDeOptimizer = corFunctionDeOptimizer;

  public CorDebuggerSession Session { get; } = session;

  /// <summary>
  /// Filled in by injection rather than by the constructor, so it is unset while the constructor
  /// runs.
  /// </summary>
  [Injected]
  public IExpressionEvaluators<ICorValue> Evaluators { get; protected internal set; }

  /// <summary>Binds the break events not yet bound in the module: it runs again as the module's classes load.</summary>
  public void BindBreakEventsForModule([NotNull] ICorDebugModule module) =>
    BindBreakEventsForModule(module, breakEvents => breakEvents
      .Where(pair => !pair.Value.BindingBreakEvents.Any(binding => binding.ModuleEquals(module)))
      .Select(pair => pair.Key));

  [CanBeNull]
  public Breakpoint GetBreakpoint([NotNull] ICorDebugBreakpoint corBreakpoint)
  {
    // Wraps the native breakpoint as a lookup key. The cast yields null for registered events that
    // are not Breakpoint instances.
    var event_ = new DebuggerBreakEvent<ICorDebugBreakpoint>(corBreakpoint);
    return TryGetBreakEvent(event_) as Breakpoint;
  }

  /// <summary>
  /// Returns true, meaning keep running, when the native breakpoint or its info is unknown.
  /// Otherwise the shared rules decide, using the thread that hit and the thread being followed.
  /// </summary>
  public bool ShouldContinueOnBreakpoint([NotNull] ICorThread thread, [NotNull] ICorDebugBreakpoint corBreakpoint)
  {
    var bp = GetBreakpoint(corBreakpoint);
    if (bp == null)
      return true;

    var bpInfo = GetBreakEventInfo(bp);
    if (bpInfo == null)
      return true;

    var breakEvent = Session.ThreadsManager.GetThread(thread);
    return BreakEventsUtil.ShouldContinueOnBreakpoint(bp, breakEvent, bpInfo, Session,
      Session.ThreadsManager.GetThreadToFollow(), Logger);
  }
  /// <summary>
  /// Always returns a one-element array: either the new binding or a single failure message.
  /// </summary>
  protected override InsertionResult<ICorDebugModule>[] InsertBreakpoint(LineBreakpoint breakpoint,
    IManagedSymbolMethod method,
    IManagedSequencePoint sequencePoint, IModuleInfo<ICorDebugModule> moduleInfo)
  {
    LogEx.WhenTrace(Logger)?.Log(
      $"Inserting breakpoint {breakpoint} into method {method}, sequence point {sequencePoint} (module = {moduleInfo})");

    // The module info is cast to CorModuleInfo for the de-optimizer, so it must be that concrete
    // type here or the cast throws.
    var function = ICorDebugModuleEx.GetFunctionFromToken(moduleInfo.Module, method.Token);
    myCorFunctionDeOptimizer.DeOptimizeIfNeededSafe(function, (CorModuleInfo) moduleInfo);

    var hr = ICorDebugFunctionEx.TryGetILCode(function, out var code);
    var hrHandling = HandleBreakpointFailure(hr);
    if (!hrHandling.ok)
    {
      return new InsertionResult<ICorDebugModule>("Could not get the IL Code of a Function to set a Breakpoint. " + hrHandling.message).WrapInArray();
    }
    
    // The sequence point's offset is an IL offset within this function's code.
    hr = (HResults)code.CreateBreakpoint((uint) sequencePoint.Offset, out var corBreakpoint);
    hrHandling = HandleBreakpointFailure(hr);
    if (!hrHandling.ok)
    {
      return new InsertionResult<ICorDebugModule>("Could not create the breakpoint. " + hrHandling.message).WrapInArray();
    }

    // A successful HRESULT can still leave the out value null, so this case gets its own message.
    if (corBreakpoint == null)
    {
      return new InsertionResult<ICorDebugModule>("Failed to create ICorDebugFunctionBreakpoint").WrapInArray();
    }
    
    LogBreakpointInserted(breakpoint, sequencePoint);

    // The binding is internal only when the symbols have a document for the breakpoint's file and
    // that document reports IsInternal; a missing document gives false.
    bool isInternalBreakpoint = moduleInfo.Symbols.GetDocument(breakpoint.FileName, SymbolsSourceType.Usual, false)
      is {} originalDocumentSymbols && originalDocumentSymbols.IsInternal();

    // The binding lives only while both the breakpoint and the module are alive.
    return new InsertionResult<ICorDebugModule>(new CorBindingLineBreakpoint(breakpoint.Lifetime.Intersect(moduleInfo.Lifetime), Logger, moduleInfo.Module, corBreakpoint, method.Token, sequencePoint.Offset, isInternalBreakpoint, breakpoint.ToString()))
      .WrapInArray();
  }

  /// <summary>
  /// Same steps as line insertion but without de-optimization or logging. Returns null on success
  /// with corBp set, otherwise a one-element failure array; callers test corBp, not the return
  /// value.
  /// </summary>
  private InsertionResult<ICorDebugModule>[] CreateCorDebugFunctionBreakpoint(
    IModuleInfo<ICorDebugModule> moduleInfo,
    MetadataToken methodToken,
    uint offset,
    out ICorDebugFunctionBreakpoint corBp)
  {
    // Leaves the out value null if the IL code lookup fails before CreateBreakpoint runs.
    corBp = default;
    var hr = ICorDebugFunctionEx.TryGetILCode(ICorDebugModuleEx.GetFunctionFromToken(moduleInfo.Module, methodToken.Value),
             out var code);
    var hrHandling = HandleBreakpointFailure(hr);
    if (!hrHandling.ok)
    {
      return new InsertionResult<ICorDebugModule>("Could not get the IL Code of a Function to set a Breakpoint. " + hrHandling.message).WrapInArray();
    }

    hr = (HResults) code.CreateBreakpoint(offset, out corBp);
    hrHandling = HandleBreakpointFailure(hr);
    if (!hrHandling.ok)
    {
      return new InsertionResult<ICorDebugModule>("Could not create the breakpoint. " + hrHandling.message).WrapInArray();
    }

    if (corBp == null)
    {
      return new InsertionResult<ICorDebugModule>("Failed to create ICorDebugFunctionBreakpoint").WrapInArray();
    }

    return null;
  }

  /// <summary>
  /// Catchpoints are not placed per module or type: all three overloads return the same
  /// module-independent binding.
  /// </summary>
  protected override InsertionResult<ICorDebugModule>[] InsertCatchpoint(Catchpoint catchpoint)
  {
    return new InsertionResult<ICorDebugModule>(new CorBindingCatchpoint(catchpoint)).WrapInArray();
  }

  protected override InsertionResult<ICorDebugModule>[] InsertCatchpoint(Catchpoint catchpoint,
    IModuleInfo<ICorDebugModule> moduleInfo)
  {
    return InsertCatchpoint(catchpoint);
  }

  protected override InsertionResult<ICorDebugModule>[] InsertCatchpoint(Catchpoint catchpoint, ICorDebugType type,
    IModuleInfo<ICorDebugModule> moduleInfo)
  {
    return InsertCatchpoint(catchpoint);
  }

  protected override InsertionResult<ICorDebugModule>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint)
  {
    // Tries every known module and joins their results, so modules lacking the type add failure
    // entries next to any real bindings.
    return Session.AppDomainsManager.GetAllModules().SelectMany(m => InsertMethodBreakpoint(breakpoint, m))
      .ToArray();
  }

  protected override InsertionResult<ICorDebugModule>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint,
    IModuleInfo<ICorDebugModule> moduleInfo)
  {
    var moduleName = moduleInfo.Module.GetNameSafe();
    var moduleMetadata = moduleInfo.Metadata;
    if (moduleMetadata == null)
      return new InsertionResult<ICorDebugModule>($"{moduleName}: could not find metadata for module").WrapInArray();

    // Messages start with the module name, replaced by the assembly's full name when metadata has
    // one.
    moduleName = moduleMetadata.MetadataAssembly.AssemblyName?.FullName ?? moduleName;
    // If the type does not resolve in this module's assembly, this module yields one failure and
    // no bindings.
    var type = moduleMetadata.MetadataAssembly.GetTypeFromQualifiedName(breakpoint.ClrTypeName);
    if (!type.IsResolved)
      return new InsertionResult<ICorDebugModule>($"{moduleName}: could not find type by clr type name").WrapInArray();

    var typeInfo = type.GetTypeInfoForMetadataType();
    if (typeInfo == null)
      return new InsertionResult<ICorDebugModule>($"{moduleName}: could not get type info from type").WrapInArray();

    // Collects every method sharing the name; parameters are not matched, so each overload gets a
    // breakpoint.
    var methods = typeInfo.GetMethods().Where(m => m.Name == breakpoint.MethodName).ToList();
    if (methods.IsEmpty())
      return new InsertionResult<ICorDebugModule>(
        $"{moduleName}: could not find method {breakpoint.MethodName} in type ").WrapInArray();

    var insertionResults = new List<InsertionResult<ICorDebugModule>>();
    foreach (var method in methods)
    {
      var methodToken = method.Token;
      // ValidateMethodBreakpointInsertionOffset chooses the offset separately for each overload's
      // token.
      var offset = ValidateMethodBreakpointInsertionOffset(methodToken.Value, moduleInfo);
      var insertionResult = CreateCorDebugFunctionBreakpoint(moduleInfo, method.Token, offset, out var pMethodBreakpoint);
      // If an overload fails, its failure is added to the result, and bindings for the other
      // overloads are kept.
      if (pMethodBreakpoint == null)
      {
        insertionResults.AddRange(insertionResult);
        continue;
      }
  
      LogBreakpointInserted(breakpoint);
      // As with line breakpoints, each binding lives only while both the breakpoint and the module
      // are alive.
      var binding = new CorBindingMethodBreakpoint(breakpoint.Lifetime.Intersect(moduleInfo.Lifetime), Logger, moduleInfo.Module, pMethodBreakpoint, method.Token, breakpoint.ToString());
      insertionResults.Add(new InsertionResult<ICorDebugModule>(binding));
    }
    return insertionResults.ToArray();
  }

  /// <summary>
  /// Success gives (true, null), and the three codes in the switch get fixed messages. Any other
  /// failure uses the message of the exception built from the code, and it is logged first when the
  /// value is not a member of HResults.
  /// </summary>
  public (bool ok, string? message) HandleBreakpointFailure(HResults hr)
  {
    if (hr.Succeeded())
      return (true, null);

    switch (hr)
    {
      case unchecked((HResults) 0x80131301):
        return (false, "Process terminated");
      case unchecked((HResults) 0x80131309):
        return (false, "Module is not loaded");
      case unchecked((HResults) 0x80131345):
        return (false, "Invalid breakpoint position");
    }
    
    if (!typeof(HResults).IsEnumDefined((int) hr))
      Logger.Error(((int) hr).GetExceptionIfFailed(), "Unknown exception when setting breakpoint.");

    // Only failing codes get this far, so an exception is expected; NotNull asserts that.
    var e = ((int) hr).GetExceptionIfFailed().NotNull("It failed.");
    return (false, e.Message);
  }
}
