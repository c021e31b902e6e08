/*
 * Tracks every break event with its info and binds each one to engine requests. Add binds a new
 * event at once: line breakpoints over the modules already loaded, and the other kinds through the
 * engine's no-module overloads. The BindBreakEventsFor methods bind again when a module or type
 * loads, and RebindBreakpointsForModule redoes line breakpoints after a module's symbols change.
 * Each insertion returns results that Bind turns into bindings and a Bound or NotBound status. All
 * loops work on a snapshot of the dictionary and run inside the resolve context that the engine
 * may supply.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Client.Breakpoints
{
  /// <summary>
  /// The session's break events and their bindings in the debuggee's modules. Line breakpoints are
  /// resolved here through the module's symbols to a method and sequence point; the engine makes the
  /// requests (the Insert methods) and reports which break event a request belongs to.
  /// </summary>
  public abstract class BreakpointsManager<TAppDomain, TAssembly, TModule, TType> : IBreakpointsManager
  {
    /// <summary>
    /// The OR of every SymbolsSourceType value, so that symbol lookups consult every kind of
    /// source.
    /// </summary>
    private static readonly SymbolsSourceType ourAllSymbolSources =
      Enum.GetValues<SymbolsSourceType>().Aggregate((all, source) => all | source);

    /// <summary>
    /// A concurrent dictionary with one info per break event. The loops below iterate a ToArray
    /// snapshot of it rather than the live dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<BreakEvent, BreakEventInfo<TModule>> myBreakEvents = new ConcurrentDictionary<BreakEvent, BreakEventInfo<TModule>>();
    private readonly IAppDomainsManager<TAppDomain, TAssembly, TModule> myAppDomainsManager;
    private readonly IDebuggerSessionInternal mySession;

    protected BreakpointsManager(ILogger logger, Lifetime lifetime, IAppDomainsManager<TAppDomain, TAssembly, TModule> appDomainsManager,
      IDebuggerSessionInternal session, HeuristicPathResolver heuristicPathResolver)
    {
      Logger = logger;
      Lifetime = lifetime;
      myAppDomainsManager = appDomainsManager;
      mySession = session;
    }

    protected ILogger Logger { get; }

    protected Lifetime Lifetime { get; }

    public event Action<BreakEvent> BreakEventAdded;

    public event Action<BreakEvent> BreakEventRemoved;

    /// <summary>
    /// A live view of the dictionary's keys, not a copy.
    /// </summary>
    public IEnumerable<BreakEvent> BreakEvents => myBreakEvents.Keys;

    public IEnumerable<Catchpoint> GetCatchpoints() => myBreakEvents.Keys.OfType<Catchpoint>();

    /// <summary>
    /// Returns null for a break event that was never added or has been removed.
    /// </summary>
    public BreakEventInfo<TModule> GetBreakEventInfo(BreakEvent breakEvent) => myBreakEvents.TryGetValue(breakEvent, out var info) ? info : null;

    /// <summary>The break event one of whose bindings wraps the engine's request; null when none does.</summary>
    public BreakEvent TryGetBreakEvent(IDebuggerBreakEvent debuggerBreakEvent) =>
      myBreakEvents.Values.FirstOrDefault(info => info.BindingBreakEvents.Any(binding => Equals(binding.DebuggerBreakEvent, debuggerBreakEvent)))?.BreakEvent;

    /// <summary>Adds the break event and binds it wherever the debuggee has what it names.</summary>
    public BreakEventInfo<TModule> Add(BreakEvent breakEvent)
    {
      // Adding the same event again keeps its first info. The event is still raised and binding is
      // still attempted again.
      var info = myBreakEvents.GetOrAdd(breakEvent, _ => new BreakEventInfo<TModule>(mySession, breakEvent));
      // Raised after the info exists but before any binding is attempted.
      BreakEventAdded?.Invoke(breakEvent);
      // Only line breakpoints, catchpoints and method breakpoints are bound here. Any other break
      // event is stored with no bindings.
      switch (breakEvent)
      {
        case LineBreakpoint lineBreakpoint:
          // The engine's cookie spans all the insertions and is then disposed. The default null
          // cookie is allowed by using.
          using (CreateModuleResolveContext())
            foreach (var moduleInfo in myAppDomainsManager.GetAllAppDomains().SelectMany(domain => domain.GetAllModules()))
              Bind(info, InsertLineBreakpoint(lineBreakpoint, moduleInfo));
          break;
        case Catchpoint catchpoint:
          Bind(info, InsertCatchpoint(catchpoint));
          break;
        case MethodBreakpoint methodBreakpoint:
          Bind(info, InsertMethodBreakpoint(methodBreakpoint));
          break;
      }
      return info;
    }

    public void Remove(BreakEvent breakEvent)
    {
      // Unknown events are ignored, and BreakEventRemoved is not raised for them.
      if (!myBreakEvents.TryRemove(breakEvent, out var info))
        return;
      // Bindings are dropped before listeners hear of the removal.
      info.RemoveAllBindingBreakEvents();
      BreakEventRemoved?.Invoke(breakEvent);
    }

    /// <summary>Binds the break events the filter picks (from all, with their infos) in a module that was loaded.</summary>
    public void BindBreakEventsForModule(TModule module, Func<IEnumerable<KeyValuePair<BreakEvent, BreakEventInfo<TModule>>>, IEnumerable<BreakEvent>> filter)
    {
      // Creates the module's info if the domains manager has none yet.
      var moduleInfo = myAppDomainsManager.GetOrCreateModuleInfo(module);
      using (CreateModuleResolveContext())
        foreach (var breakEvent in filter(myBreakEvents.ToArray()).ToList())
        {
          // The filter's picks are listed in full before any insertion. A kind with no case throws
          // and stops the loop, so later events stay unbound.
          var results = breakEvent switch
          {
            LineBreakpoint lineBreakpoint => InsertLineBreakpoint(lineBreakpoint, moduleInfo),
            Catchpoint catchpoint => InsertCatchpoint(catchpoint, moduleInfo),
            MethodBreakpoint methodBreakpoint => InsertMethodBreakpoint(methodBreakpoint, moduleInfo),
            _ => throw new InvalidOperationException($"Invalid BreakEvent {breakEvent}")
          };
          // The indexer throws if the filter returned an event that is not in the dictionary or
          // was removed meanwhile.
          Bind(myBreakEvents[breakEvent], results);
        }
    }

    /// <summary>Binds the break events the filter picks in a type that was loaded.</summary>
    public void BindBreakEventsForType(TType type, TModule module, Func<IEnumerable<KeyValuePair<BreakEvent, BreakEventInfo<TModule>>>, IEnumerable<BreakEvent>> filter)
    {
      var moduleInfo = myAppDomainsManager.GetOrCreateModuleInfo(module);
      using (CreateModuleResolveContext())
        foreach (var breakEvent in filter(myBreakEvents.ToArray()).ToList())
        {
          // This matches the module case, except that catchpoints use the overload scoped to the
          // loaded type.
          var results = breakEvent switch
          {
            LineBreakpoint lineBreakpoint => InsertLineBreakpoint(lineBreakpoint, moduleInfo),
            Catchpoint catchpoint => InsertCatchpoint(catchpoint, type, moduleInfo),
            MethodBreakpoint methodBreakpoint => InsertMethodBreakpoint(methodBreakpoint, moduleInfo),
            _ => throw new InvalidOperationException($"Invalid BreakEvent {breakEvent}")
          };
          Bind(myBreakEvents[breakEvent], results);
        }
    }

    /// <summary>Binds the given break events in a type that was loaded.</summary>
    public void BindBreakEventsForType(TType type, TModule module, IEnumerable<BreakEvent> breakEvents) => BindBreakEventsForType(type, module, _ => breakEvents);

    /// <summary>Drops the line breakpoints' bindings in the module and binds them again (its symbols changed).</summary>
    public void RebindBreakpointsForModule(TModule module)
    {
      // Creates the module's info if it is missing, so that its current symbols are read.
      var moduleInfo = myAppDomainsManager.GetOrCreateModuleInfo(module);
      using (CreateModuleResolveContext())
        foreach (var (breakEvent, info) in myBreakEvents.ToArray())
        {
          // Other break events keep their bindings, since only line breakpoints depend on sequence
          // points.
          if (breakEvent is not LineBreakpoint lineBreakpoint)
            continue;
          // Only bindings in this module are removed, so bindings in other modules stay.
          info.RemoveAllBindingBreakEventsAt(binding => binding.ModuleEquals(module));
          Bind(info, InsertLineBreakpoint(lineBreakpoint, moduleInfo));
        }
    }

    /// <summary>
    /// The engine's hook for a line that has already been resolved to a method and sequence point.
    /// It returns one result per request it tried.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertBreakpoint(LineBreakpoint breakpoint, IManagedSymbolMethod method, IManagedSequencePoint sequencePoint, IModuleInfo<TModule> moduleInfo);

    /// <summary>
    /// These hooks have no module; Add uses them when a catchpoint is first added.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertCatchpoint(Catchpoint catchpoint);

    /// <summary>
    /// Used when a type loads, so a catchpoint can bind to that type.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertCatchpoint(Catchpoint catchpoint, TType type, IModuleInfo<TModule> moduleInfo);

    /// <summary>
    /// Used when a module loads.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertCatchpoint(Catchpoint catchpoint, IModuleInfo<TModule> moduleInfo);

    /// <summary>
    /// Used when a method breakpoint is first added, with no module.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint);

    /// <summary>
    /// Used when a module or type loads.
    /// </summary>
    protected abstract InsertionResult<TModule>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint, IModuleInfo<TModule> moduleInfo);

    /// <summary>Nothing to keep by default.</summary>
    protected virtual IModuleResolveContextCookie CreateModuleResolveContext() => null;

    /// <summary>
    /// For example, a binding logs "Breakpoint X inserted at 12:5, IL offset 8", while no sequence
    /// point gives the short form.
    /// </summary>
    protected void LogBreakpointInserted(Breakpoint breakpoint, IManagedSequencePoint sequencePoint = null) =>
      Logger.Trace(sequencePoint == null
        ? $"Breakpoint {breakpoint} inserted"
        : $"Breakpoint {breakpoint} inserted at {sequencePoint.StartLine}:{sequencePoint.StartColumn}, IL offset {sequencePoint.Offset}");

    /// <summary>The IL offset a method breakpoint stops at: the method's first visible sequence point, else its start.</summary>
    protected uint ValidateMethodBreakpointInsertionOffset(uint methodToken, IModuleInfo<TModule> moduleInfo)
    {
      // Missing symbols or an unknown method token lead to offset 0.
      var method = moduleInfo.Symbols?.GetMethod(methodToken, ourAllSymbolSources);
      // Hidden points are skipped and the lowest offset wins. Points at offsets 0 (hidden), 6 and
      // 2 give 2.
      var first = method?.SequencePoints.Where(point => !point.IsHidden).OrderBy(point => point.Offset).FirstOrDefault();
      return first == null ? 0 : (uint) first.Offset;
    }

    /// <summary>
    /// Resolves the breakpoint's file and line to code in one module, then passes it to the
    /// engine's hook.
    /// </summary>
    private InsertionResult<TModule>[] InsertLineBreakpoint(LineBreakpoint breakpoint, IModuleInfo<TModule> moduleInfo)
    {
      var document = moduleInfo.Symbols?.GetDocument(breakpoint.FileName, ourAllSymbolSources);
      // A module without this document gives no results, so Bind changes neither the bindings nor
      // the status.
      if (document == null)
        return Array.Empty<InsertionResult<TModule>>();

      var (method, sequencePoint) = FindSequencePoint(moduleInfo, document, breakpoint.Line, breakpoint.Column);
      // A failure result leaves the status NotBound with this message, but only while the event
      // has no binding.
      return method == null
        ? new InsertionResult<TModule>($"No executable code at line {breakpoint.Line} of {moduleInfo.FileName}").WrapInArray()
        : InsertBreakpoint(breakpoint, method, sequencePoint, moduleInfo);
    }

    /// <summary>
    /// The visible sequence point of the document that spans the line (the first one from the column on), or
    /// else the next one after the line, over the methods of the module's metadata.
    /// </summary>
    private static (IManagedSymbolMethod, IManagedSequencePoint) FindSequencePoint(IModuleInfo<TModule> moduleInfo, IManagedSymbolDocument document, int line, int column)
    {
      // Without metadata bytes no method can be listed, so the caller reports no executable code.
      var bytes = moduleInfo.Metadata?.Bytes;
      if (bytes == null)
        return (null, null);

      // The reader is disposed when the method returns.
      using var peReader = new PEReader(System.Collections.Immutable.ImmutableArray.Create(bytes));
      var reader = peReader.GetMetadataReader();
      // Each method definition's token is looked up in the symbols. Only visible points of this
      // document that end on or after the line are kept.
      var candidates = reader.MethodDefinitions
        .Select(handle => moduleInfo.Symbols.GetMethod((uint) MetadataTokens.GetToken(handle), ourAllSymbolSources))
        .Where(method => method != null)
        .SelectMany(method => method.SequencePoints
          .Where(point => !point.IsHidden && point.EndLine >= line && Equals(point.Document?.Url, document.Url))
          .Select(point => (method, point)))
        .ToList();

      // Points that start on or before the line (and so span it) are sorted by column. Those
      // starting at or after the column come first, then the lowest column wins. With column 5 and
      // points at columns 1 and 9, column 9 is chosen; with only column 1, column 1 is chosen.
      var onLine = candidates.Where(c => c.point.StartLine <= line)
        .OrderBy(c => c.point.StartColumn < column ? 1 : 0).ThenBy(c => c.point.StartColumn).FirstOrDefault();
      // The default tuple has a null method, which means no point spans the line.
      if (onLine.method != null)
        return onLine;
      // Otherwise the earliest point that starts after the line is used. With no candidates at all
      // the result is (null, null).
      return candidates.OrderBy(c => c.point.StartLine).ThenBy(c => c.point.StartColumn).FirstOrDefault();
    }

    /// <summary>
    /// Results are applied in order. A success adds its binding and sets Bound with no message. A
    /// failure sets NotBound with its message only while no binding exists. So results (fail,
    /// success) end Bound, and (success, fail) stay Bound.
    /// </summary>
    private void Bind(BreakEventInfo<TModule> info, IEnumerable<InsertionResult<TModule>> results)
    {
      foreach (var result in results)
      {
        if (result.IsSuccess)
        {
          info.AddBindingBreakEvent(result.BindingBreakEvent);
          info.SetStatus(BreakEventStatus.Bound, null);
        }
        else if (info.BindingBreakEvents.Count == 0)
          info.SetStatus(BreakEventStatus.NotBound, result.ErrorMessage);
      }
    }
  }
}
