/*
 * Keeps the Mono soft-debugger VM in step with the IDE's line breakpoints, exception catchpoints
 * and method breakpoints. Add and remove handlers adjust session-wide state: the handled-exception
 * request and the type-load filters. HandleVMStart replays that state for events registered before
 * a VM was attached. The type and module binding entry points hand the base class filters that
 * pick which events to retry. The insert overrides then turn each event into VM event requests,
 * each wrapped in a binding object whose lifetime is the intersection of the event's and its
 * module's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Soft.TypeLoadHelp;
using Mono.Debugging.Soft.Utils;
using Mono.Debugging.Utils;
using JetBrains.Lifetimes;
using static Debugger.Common.Utils.CollectionUtil;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// Inherits the event store and the binding entry points called below; this subclass supplies the
  /// soft-debugger rules for choosing, resolving and inserting events.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggerBreakpointsManager : BreakpointsManager<AppDomainMirror, AssemblyMirror, ModuleMirror, TypeMirror>
  {
    /// <summary>
    /// Used for VM access, options and protocol-version checks, and is passed as the owner of every
    /// binding request this class creates.
    /// </summary>
    private readonly SoftDebuggerSession mySession;
    private readonly SoftDebuggerAppDomainsManager myAppDomainsManager;

    public SoftDebuggerBreakpointsManager(ILogger logger, Lifetime lifetime, [NotNull] SoftDebuggerAppDomainsManager appDomainsManager, [NotNull] SoftDebuggerSession session, [NotNull] HeuristicPathResolver heuristicPathResolver)
      : base(logger, lifetime, appDomainsManager, session, heuristicPathResolver)
    {
      mySession = session;
      myAppDomainsManager = appDomainsManager;

      // The handlers are live from construction, but they return early while no VM is attached;
      // HandleVMStart covers events added during that gap.
      BreakEventAdded += OnBreakEventAdded;
      BreakEventRemoved += OnBreakEventRemoved;
    }

    /// <summary>
    /// Must run once the VM is available. It first applies per-event session filters, then, unless
    /// all type-load events are already on, builds one type-load filter from every event and
    /// applies it in a single update.
    /// </summary>
    public void HandleVMStart(SoftDebuggerSession session, AssemblyMirror corLibAssembly)
    {
      foreach (var breakEvent in BreakEvents)
        EnableSessionFilters(session, breakEvent);

      // Checked after the loop above because a generic-type method breakpoint may already have
      // switched on all type-load events, which makes the filter build unnecessary.
      if (!session.AllTypeLoadEventsEnabled)
      {
        var builder = session.TypeLoadManager.CreateFilterBuilder();
        foreach (var breakEvent in BreakEvents)
          SoftDebuggerTypeLoadManagerUtil.ProcessBreakEvent(builder, breakEvent);

        session.TypeLoadManager.UpdateTypeLoadFilters(builder.Build());
      }
    }

    /// <summary>
    /// Only catchpoints and method breakpoints change session-wide state; line breakpoints match no
    /// case and leave it untouched.
    /// </summary>
    private void EnableSessionFilters(SoftDebuggerSession session, BreakEvent breakEvent)
    {
      switch (breakEvent)
      {
        case Catchpoint catchpoint:
          // `?.Enabled` gives null for a missing request, and null != false, so only an existing
          // but disabled request gets past this check; this also keeps the Enable calls below from
          // running on null.
          if (session.HandledExceptionRequest?.Enabled != false)
            break;
          // The two conditions are checked independently, and either one enables the same
          // handled-exception request.
          if (catchpoint.ExceptionName == "System.Exception" && catchpoint.BreakIfHandledByUserCode)
          {
            Logger.Verbose("User wants any exception handled by user code - enabling exception request for handled exceptions.");
            // enable breaking on exceptions we consider handled as unhandled
            session.HandledExceptionRequest.Enable();
          }

          if (catchpoint.ForGenericType())
          {
            Logger.Verbose("Detected generic class catchpoint - enabling exception request for handled exceptions.");
            session.HandledExceptionRequest.Enable();
          }
          break;

        case MethodBreakpoint methodBreakpoint:
          // Once all type-load events are enabled the check is skipped, so this switch happens at
          // most once per session.
          if (!session.AllTypeLoadEventsEnabled && methodBreakpoint.ForGenericType())
          {
            Logger.Verbose("Detected method breakpoint for a generic class - enabling all type load events.");
            session.EnableAllTypeLoadEvents();
          }

          break;
      }
    }

    /// <summary>
    /// Reverses only the catchpoint part of EnableSessionFilters; all-type-load mode turned on for
    /// generic method breakpoints is left as it is.
    /// </summary>
    private void DisableSessionFilters(SoftDebuggerSession session, BreakEvent removedBreakEvent)
    {
      if (removedBreakEvent is Catchpoint catchpoint)
      {
        // We are removing an exception breakpoint, clear the filters used to break on exceptions that are not handled by user code
        if (session.HandledExceptionRequest?.Enabled == true)
        {
          if (catchpoint.ExceptionName == "System.Exception" && catchpoint.BreakIfHandledByUserCode)
          {
            Logger.Verbose("User don't want any exception handled by user code anymore - disabling exception request for handled exceptions.");
            session.HandledExceptionRequest.Disable();
          }

          if (catchpoint.ForGenericType())
          {
            // The predicate is true for non-catchpoints and for non-generic catchpoints, so the
            // request is disabled only when no event in BreakEvents is a generic-type catchpoint.
            if (BreakEvents.All(c => c is not Catchpoint e || !e.ForGenericType()))
            {
              Logger.Verbose("Removed last generic class catchpoint - disabling exception request for handled exceptions.");
              session.HandledExceptionRequest.Disable();
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs for a newly loaded type and gives the base a filter over (event, info) pairs.
    /// Catchpoints and method breakpoints match by name, and line breakpoints match when one of the
    /// type's source files matches. Any other event kind throws.
    /// </summary>
    public void BindBreakEventsForType(TypeMirror type)
    {
      // Filled lazily so the type's source files are fetched at most once per call, and only when
      // a line breakpoint reaches that check.
      string[] typeSources = null;
      BindBreakEventsForType(type, type.Module, breakEvents =>
      {
        return breakEvents
          .Where(breakEventPair =>
          {
            var breakEvent = breakEventPair.Key;
            var info = breakEventPair.Value;
            switch (breakEvent)
            {
              case Catchpoint catchpoint:
                // The comparison uses the generic definition's full name, so a closed generic type
                // is selected by a catchpoint that names its definition.
                return catchpoint.ExceptionName == type.TryGetGenericTypeDefinition().FullName;
              case LineBreakpoint lineBreakpoint:
                if (info.Status == BreakEventStatus.Bound)
                {
                  // Once breakpoint is bound to the current type's module, we don't want to bind it again for this type 
                  // because we have sequence point class type restrictions for Mono.
                  if (info.BindingBreakEvents.Any((e => e.ModuleEquals(type.Module))))
                    return false;
                }

                // A line breakpoint bound only in other modules gets past the check above and is
                // still tested against this type's sources.
                if (typeSources == null)
                  typeSources = type.GetSourceFiles(true).ToArray();
                return typeSources.Any(lineBreakpoint.FileName.Match);
              case MethodBreakpoint method:
                return method.ClrTypeName == type.TryGetGenericTypeDefinition().FullName;
            }

            // Any new BreakEvent kind needs a case here and in the module filter below, or binding
            // throws.
            throw new InvalidOperationException($"Invalid BreakEvent {breakEvent}");
          })
          .Select(kvp => kvp.Key);
      });
    }

    /// <summary>
    /// Binding at module level applies only to line breakpoints; catchpoints and method breakpoints
    /// are left to type-level binding.
    /// </summary>
    public void BindBreakEventsForModule(ModuleMirror module, bool canGetDebugInfoFromHost)
    {
      BindBreakEventsForModule(module, breakEvents =>
      {
        return breakEvents
          .Where(breakEventPair =>
          {
            var breakEvent = breakEventPair.Key;
            var info = breakEventPair.Value;

            switch (breakEvent)
            {
              case Catchpoint _:
                return false;
              case LineBreakpoint lineBreakpoint:
                if (info.Status == BreakEventStatus.Bound)
                {
                  // Once breakpoint is bound to the current module, we don't want to bind it again for this module.
                  if (info.BindingBreakEvents.Any((e => e.ModuleEquals(module))))
                    return false;
                }

                // Example: a breakpoint in a file outside the solution, with
                // canGetDebugInfoFromHost false, stays unbound for this module.
                return lineBreakpoint.IsSolutionFile || canGetDebugInfoFromHost;
              case MethodBreakpoint _:
                return false;
            }

            throw new InvalidOperationException($"Invalid BreakEvent {breakEvent}");
          })
          .Select(kvp => kvp.Key);
      });
    }

    /// <summary>
    /// Maps a VM event request back to its event's status info; null when no registered event owns
    /// the request.
    /// </summary>
    [CanBeNull]
    public BreakEventInfo<ModuleMirror> GetBreakEventInfo([NotNull] EventRequest request)
    {
      var breakEvent = GetBreakEvent(request);
      if (breakEvent == null)
        return null;
      return GetBreakEventInfo(breakEvent);
    }

    [CanBeNull]
    public BreakEvent GetBreakEvent([NotNull] EventRequest request)
    {
      // The request is wrapped as a lookup key for the base's TryGetBreakEvent, which returns null
      // when it matches no event.
      var breakEvent = new DebuggerBreakEvent<EventRequest>(request);
      return TryGetBreakEvent(breakEvent);
    }

    /// <summary>
    /// Given a symbol method and sequence point, it finds matching method mirrors and creates one
    /// binding request per usable candidate. When none is found, it returns a single failure result
    /// with a message.
    /// </summary>
    protected override InsertionResult<ModuleMirror>[] InsertBreakpoint(LineBreakpoint breakpoint, IManagedSymbolMethod method, IManagedSequencePoint sequencePoint, IModuleInfo<ModuleMirror> moduleInfo)
    {
      Logger.WhenTrace()?.Log($"Trying to insert breakpoint {breakpoint} into method {method}, sequence point {sequencePoint}");

      // Only symbol documents whose URL matches the breakpoint's file are used; isInternal is true
      // if any of them is internal, and it is passed to every request.
      var matchedSymbolDocuments = method.Documents
        .Where(doc => breakpoint.FileName.Match(doc.Url))
        .ToIReadOnlyList();
      
      var isInternal = matchedSymbolDocuments
        .Any(doc => doc.IsInternal());

      var candidates = GetCandidates(method.Token, matchedSymbolDocuments, sequencePoint, breakpoint, moduleInfo);

      Logger.WhenTrace()?.Log("Available method mirrors: " + string.Join(", ", candidates.Select(m => $"{m.MethodMirror.Name} ({m.MethodMirror.MetadataToken})")));

      // Two empty cases give different messages: no matching document, or no loaded types for its
      // URL, means the type is not loaded yet; otherwise types exist but no method matched.
      if (candidates.IsEmpty())
      {
        Logger.WhenTrace()?.Log("No method mirrors are available");

        var doc = matchedSymbolDocuments.FirstOrDefault();
        var url = doc?.Url;
        if (url == null || TypeMirrorUtil.GetTypes(myAppDomainsManager, url, false).IsEmpty())
        {
          Logger.WhenTrace()?.Log(url == null ? "No document url is provided" : "No types are loaded yet");
          // This breakpoint could be satisfied in the future, as assembly are laziliy loaded when using step into.
          return new InsertionResult<ModuleMirror>($"Didn't find loaded method for {sequencePoint.Document.Url.ShortName.Name}:{sequencePoint.StartLine}. Type is not loaded yet.")
            .WrapInArray();
        }

        return new InsertionResult<ModuleMirror>($"Didn't find loaded method for {sequencePoint}")
          .WrapInArray();
      }

      var result = new List<IBindingBreakEvent<ModuleMirror>>();
      foreach (var locationResolveInfo in candidates)
      {
        Logger.Trace($"Find candidate: {locationResolveInfo.MethodMirror.FullName}, token {locationResolveInfo.MethodMirror.MetadataToken}, matches symbols: {locationResolveInfo.MethodMirror.MetadataToken == method.Token}");
        
        var location = locationResolveInfo.Location;
        
        // A candidate with no location is bound by method and raw offset unless it came from an
        // internal document, in which case it is skipped.
        if(location == null && locationResolveInfo.IsInternal){
            continue;
        }
        
        // Example: with no location and a sequence point at IL offset 0x12, the request is created
        // on the method mirror at 0x12.
        var offset = location?.ILOffset ?? sequencePoint.Offset;
        var request = location != null ? CreateBreakpointRequest(location) : CreateBreakpointRequest(locationResolveInfo.MethodMirror, offset);
        // The intersected lifetime ends the request when either the breakpoint or its module goes
        // away.
        var breakpointRequest = new SoftDebuggerBindingLineBreakpointRequest(breakpoint.Lifetime.Intersect(moduleInfo.Lifetime),
          request,
          offset,
          locationResolveInfo.MethodMirror.Id,
          moduleInfo.Module.Id,
          mySession,
          isInternalBreakpoint: isInternal);

        Logger.Trace($"Creating binding event request: {(location == null ? "by mirror" : "by location")}, offset: {offset}, methodId: {locationResolveInfo.MethodMirror.Id}, moduleId: {moduleInfo.Module.Id}");
        
        result.Add(breakpointRequest);
      }
     

      LogBreakpointInserted(breakpoint, sequencePoint);
      // Each binding request becomes its own success result. The insert is logged once, even if
      // every candidate was skipped and the array is empty.
      return result.Select(x => new InsertionResult<ModuleMirror>(x)).ToArray();
    }

    /// <summary>
    /// Picks the location with the IL offset nearest the sequence point. Example: offsets 0, 8 and
    /// 20 with a target of 10 give distances 10, 2 and 10, so 8 wins. It can yield null, which
    /// callers treat as binding by offset.
    /// </summary>
    [CanBeNull]
    private Location GetLocation([NotNull] MethodMirror method, [NotNull] IManagedSequencePoint sequencePoint)
    {
      return method.Locations.TakeMin(x => Math.Abs(x.ILOffset - sequencePoint.Offset));
    }

    /// <summary>
    /// Tries three strategies in order. First, a direct token lookup when the option is on and the
    /// protocol is at least 2.47. Second, open-type methods for internal documents. Third, the
    /// owning class name from metadata, then type mirrors for that name and MVID. Every mirror
    /// found is filtered through TryResolve.
    /// </summary>
    [NotNull]
    private IReadOnlyList<LocationResolveInfo> GetCandidates(
      uint methodToken,
      IReadOnlyList<IManagedSymbolDocument> matchedSymbolDocuments,
      IManagedSequencePoint sequencePoint,
      LineBreakpoint breakpoint,
      [NotNull]
      IModuleInfo<ModuleMirror> moduleInfo)
    {
      // First throws on an empty list, so callers must pass at least one matched document; only
      // that first document decides isInternal here.
      var isInternal = matchedSymbolDocuments.First()
        .IsInternal();

      // Token lookup failures and empty results are only logged, and control falls through to the
      // other strategies.
      if (mySession.Options.ForceLoadMethodByToken && mySession.VirtualMachine.Version.AtLeast(2, 47))
      {
        try
        {
          var method = moduleInfo.Module.Assembly.GetMethod(methodToken);
          var resolveInfos = GetOpenTypeMirrors(method)
            .SelectNotNull(method => TryResolve(sequencePoint, breakpoint, method, isInternal))
            .ToIReadOnlyList();

          if (resolveInfos.Any())
            return resolveInfos;

          Logger.Error($"method mirror is null for methodToken: {methodToken}");
        }
        catch (Exception e)
        {
          Logger.Error(e, $"Failed to get method from token: {methodToken} for module {moduleInfo.Module.Name}");
        }
      }

      if (isInternal)
      {
        var methodMirrors = ResolveInternalMethods(matchedSymbolDocuments, moduleInfo);

        // With experimental full PDB support off, an internal document returns whatever was found,
        // possibly nothing. With it on and nothing found, only a Windows PDB continues to the
        // metadata lookup below.
        if (methodMirrors.Any() || !mySession.IsExperimentalFullPdbSupportEnabled())
        {
          return methodMirrors
            .SelectNotNull(m => TryResolve(sequencePoint, breakpoint, m, isInternal: true))
            .ToIReadOnlyList();
        }

        // The mirror list is empty at this point, so this returns an empty list.
        if (!moduleInfo.Symbols.GetInternalSymbolsInfo().IsWindowsPdb())
        {
          Logger.Trace($"Didn't find any method mirrors for method {methodToken} inside internal document with non full pdb");
          // We found a module, for which symbols might be bound in the future, if we request and receive the actual portable pdb
          return methodMirrors
            .SelectNotNull(m => TryResolve(sequencePoint, breakpoint, m, isInternal: true))
            .ToIReadOnlyList();
        }
      }

      var moduleId = moduleInfo.Mvid;
      // A module path known to the debug data provider takes precedence over the module info's own
      // path.
      var assemblyPath = mySession.DebugDataProvider.TryGetModulePath(moduleId) ?? moduleInfo.AssemblyPath;
      // The owning class name is read from assembly metadata by method token; null ends the search
      // with no candidates.
      var owningTypeName = Mono.Debugging.Utils.MetadataUtil.GetOwningClassFullName(methodToken, assemblyPath);
      if (owningTypeName != null)
      {
        var typeMirrors = TypeMirrorUtil.ForceGetTypesForNameAndMvid(mySession.AppDomainsManager, owningTypeName, moduleId);
        // Keeps only types from this exact module, takes the method with the matching token (types
        // without one drop out), expands generic methods to their open-type methods, then resolves
        // each.
        return typeMirrors
          .Where(x => x.Module.Id == moduleInfo.Module.Id)
          .Select(x => x.GetMethods().FirstOrDefault(m => m.MetadataToken == methodToken))
          .SelectNotNull(GetOpenTypeMirrors)
          .SelectMany(x => x)
          .SelectNotNull(method => TryResolve(sequencePoint, breakpoint, method, isInternal: false))
          .ToIReadOnlyList();
      }

      return EmptyArray<LocationResolveInfo>.Instance;
    }

    [CanBeNull]
    private LocationResolveInfo TryResolve(IManagedSequencePoint sequencePoint, LineBreakpoint breakpoint, MethodMirror method, bool isInternal)
    {
      var location = GetLocation(method, sequencePoint);
      if (location == null)
        return new LocationResolveInfo(method, isInternal, null);

      if (location.LineNumber != breakpoint.Line || !breakpoint.FileName.Match(location.SourceFile))
        return null;

      return new LocationResolveInfo(method, isInternal, location);
    }

    /// <summary>
    /// Collects the open-type methods for the given documents and accepts every mirror;
    /// shouldUpdateTypes is true here, unlike the lookup in NeedUpdateTypeLoadFilter.
    /// </summary>
    private IReadOnlyList<MethodMirror> ResolveInternalMethods(
      IReadOnlyList<IManagedSymbolDocument> matchedSymbolDocuments,
      IModuleInfo<ModuleMirror> moduleInfo)
    {
      return TypeMirrorUtil.GetOpenTypeMethods(myAppDomainsManager, matchedSymbolDocuments, moduleInfo, shouldUpdateTypes: true, mirror => true, Logger);
    }

    /// <summary>
    /// Null gives an empty sequence; a non-generic declaring type, or one whose open type is not
    /// found, gives the method itself; otherwise it gives the open type's methods with the same
    /// metadata token.
    /// </summary>
    private IEnumerable<MethodMirror> GetOpenTypeMirrors([CanBeNull] MethodMirror methodMirror)
    {
      if (methodMirror == null)
        return EmptyList<MethodMirror>.Enumerable;

      var trivialResult = methodMirror.WrapInArray();
      var declaringType = methodMirror.DeclaringType;
      if (!declaringType.IsGenericType)
      {
        return trivialResult;
      }

      var openType = declaringType.GetOpenType(myAppDomainsManager);

      if (openType == null)
      {
        return trivialResult;
      }

      return openType.GetAllMethods((uint) methodMirror.MetadataToken, true);
    }

    protected override InsertionResult<ModuleMirror>[] InsertCatchpoint(Catchpoint catchpoint)
    {
      // A null type makes the shared overload search all loaded open and closed types by name.
      return InsertCatchpoint(catchpoint, currentExceptionTypeInstance: null);
    }

    protected override InsertionResult<ModuleMirror>[] InsertCatchpoint(Catchpoint catchpoint, TypeMirror type, IModuleInfo<ModuleMirror> moduleInfo)
    {
      return InsertCatchpoint(catchpoint, type);
    }

    /// <summary>
    /// Requires protocol 2.9 or later and creates one binding request per exception type, each tied
    /// to the lifetime of that type's module.
    /// </summary>
    private InsertionResult<ModuleMirror>[] InsertCatchpoint(Catchpoint catchpoint, [CanBeNull] TypeMirror currentExceptionTypeInstance)
    {
      var version = mySession.VirtualMachine.Version;
      if (!version.AtLeast(2, 9))
      {
        return new InsertionResult<ModuleMirror>($"Invalid protocol version MajorVersion: {version.MajorVersion}, MinorVersion: {version.MinorVersion}")
          .WrapInArray();
      }

      var exceptionName = catchpoint.ExceptionName;
      // Example: if a loaded type is passed, the list holds just that type; otherwise it holds
      // every loaded open and closed type named exceptionName.
      var exceptionTypesInstances = currentExceptionTypeInstance == null
        ? TypeMirrorUtil.GetOpenAndClosedTypes(myAppDomainsManager, exceptionName)
        : new List<TypeMirror>(1) { currentExceptionTypeInstance };

      if (exceptionTypesInstances.IsEmpty())
      {
        return new InsertionResult<ModuleMirror>($"Didn't find loaded types for {catchpoint}")
          .WrapInArray();
      }

      var result = new List<InsertionResult<ModuleMirror>>();
      foreach (var exceptionType in exceptionTypesInstances)
      {
        // The catchpoint's IncludeSubclasses setting takes effect only on protocol 2.25 or later,
        // as CreateCatchpointRequest shows.
        var request = CreateCatchpointRequest(exceptionType, catchpoint.IncludeSubclasses);
        var moduleInfo = mySession.AppDomainsManager.GetOrCreateModuleInfo(exceptionType.Module);
        var insert = new InsertionResult<ModuleMirror>(new SoftDebuggerBindingCatchpointRequest(catchpoint.Lifetime.Intersect(moduleInfo.Lifetime),
            request,
            exceptionType,
            mySession));
        result.Add(insert);
      }

      return result.ToArray();
    }

    protected override InsertionResult<ModuleMirror>[] InsertCatchpoint(Catchpoint catchpoint, IModuleInfo<ModuleMirror> moduleInfo)
    {
      // The module argument is ignored; the search covers all loaded types.
      return InsertCatchpoint(catchpoint);
    }

    /// <summary>
    /// Finds loaded types by CLR name and every method with the breakpoint's name, so all overloads
    /// are included, then creates one request per method at a validated offset.
    /// </summary>
    protected override InsertionResult<ModuleMirror>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint)
    {
      var version = mySession.VirtualMachine.Version;
      if (!version.AtLeast(2, 9))
      {
        return new InsertionResult<ModuleMirror>($"Invalid protocol version MajorVersion: {version.MajorVersion}, MinorVersion: {version.MinorVersion}")
          .WrapInArray();
      }

      var types = TypeMirrorUtil.ForceGetTypesForName(myAppDomainsManager, breakpoint.ClrTypeName, false).ToList();
      if (types.IsEmpty())
      {
        return new InsertionResult<ModuleMirror>($"Didn't find loaded types for {breakpoint}")
          .WrapInArray();
      }

      var methods = types.SelectMany(t => t.GetMethods()).Where(m => m.Name == breakpoint.MethodName).ToList();
      if (methods.IsEmpty())
      {
        return new InsertionResult<ModuleMirror>($"Didn't find methods for {breakpoint}")
          .WrapInArray();
      }

      var result = new List<InsertionResult<ModuleMirror>>();
      foreach (var method in methods)
      {
        var moduleInfo = mySession.AppDomainsManager.GetOrCreateModuleInfo(method.DeclaringType.Module);
        // The offset comes from the base class's validation for this token and module, and is cast
        // to int for the VM API.
        var offset = ValidateMethodBreakpointInsertionOffset((uint) method.MetadataToken, moduleInfo);
        var request = CreateBreakpointRequest(method, (int) offset);
        var breakpointRequest = new SoftDebuggerBindingMethodBreakpointRequest(breakpoint.Lifetime.Intersect(moduleInfo.Lifetime),
            request,
            method.Id,
            moduleInfo.Module.Id,
            mySession);
        result.Add(new InsertionResult<ModuleMirror>(breakpointRequest));
      }

      return result.ToArray();
    }

    protected override InsertionResult<ModuleMirror>[] InsertMethodBreakpoint(MethodBreakpoint breakpoint, IModuleInfo<ModuleMirror> moduleInfo)
    {
      // The module argument is ignored, and matching runs across all loaded types.
      return InsertMethodBreakpoint(breakpoint);
    }

    protected override IModuleResolveContextCookie CreateModuleResolveContext()
    {
      return new SoftDebuggerModuleResolveContextCookie(mySession);
    }

    /// <summary>
    /// Decides whether an added event must widen the type-load filter. Generic catchpoints and
    /// method breakpoints return false because EnableSessionFilters handles them. Catchpoints and
    /// method breakpoints need an update only when their type is not loaded yet. Line breakpoints
    /// outside the solution never need one.
    /// </summary>
    private bool NeedUpdateTypeLoadFilter(BreakEvent breakEvent)
    {
      switch (breakEvent)
      {
        case LineBreakpoint lineBreakpoint:
        {
          if (!lineBreakpoint.IsSolutionFile)
            return false;

          var documentsWithModules = AppDomainsInfoUtil.GetSymbolDocumentsWithModules<ModuleMirror>(
              DebugPathsUtils.GetPathSymbolManager(lineBreakpoint.FileName),
              myAppDomainsManager,
              (SymbolsSourceType) 65)
            .ToList();
          // No symbol documents found for the file means the filter must be widened.
          if (documentsWithModules.IsEmpty())
            return true;

          foreach (var (document, moduleInfo) in documentsWithModules)
          {
            var methods = ManagedSymbolsUtil.ResolveBestMethodAndSequencePoints(document, lineBreakpoint.Line, lineBreakpoint.Column, lineBreakpoint.IsMultiMethodBreakpoint)
              .Select(p => p.Item1)
              .ToList();
            // The first document-module pair that resolves any method decides. It returns true
            // only if one of those methods is internal and has no loaded open-type method with its
            // token. If no pair resolves a method, the result is true.
            if (!methods.IsEmpty())
            {
              return methods.Any(method =>
                method.Documents.First().IsInternal() &&
                TypeMirrorUtil.GetOpenTypeMethods(myAppDomainsManager, method.Documents, moduleInfo, false, mirror => mirror.MetadataToken == method.Token, Logger).IsEmpty());
            }
          }

          break;
        }

        case Catchpoint catchpoint:
        {
          if (catchpoint.ForGenericType())
            return false;

          var types = TypeMirrorUtil.ForceGetTypesForName(myAppDomainsManager, catchpoint.ExceptionName, false);
          return types.IsEmpty();
        }

        case MethodBreakpoint methodBreakpoint:
        {
          if (methodBreakpoint.ForGenericType())
            return false;

          var types = TypeMirrorUtil.ForceGetTypesForName(myAppDomainsManager, methodBreakpoint.ClrTypeName, false);
          return types.IsEmpty();
        }
      }

      // Line breakpoints that leave the loop without a decision, and any other event kinds, end
      // here with true.
      return true;
    }

    private void OnBreakEventAdded(BreakEvent breakEvent)
    {
      // --debug=dont-connect doesn't connect to the debugee at fist, but later. breakpoints are already added by the ide.
      if (mySession.VirtualMachine == null)
        return;

      // The type-load filter is updated before the session filters, but only for events whose
      // targets are not yet resolvable.
      if (NeedUpdateTypeLoadFilter(breakEvent))
        mySession.TypeLoadManager.UpdateTypeLoadFilter(breakEvent);

      EnableSessionFilters(mySession, breakEvent);
    }

    private void OnBreakEventRemoved(BreakEvent breakEvent)
    {
      // --debug=dont-connect doesn't connect to the debugee at fist, but later. breakpoints are already added by the ide.
      if (mySession.VirtualMachine == null)
        return;

      DisableSessionFilters(mySession, breakEvent);
    }

    private EventRequest CreateCatchpointRequest(TypeMirror type, bool includeSubclasses)
    {
      // Asks the VM to report both caught and uncaught exceptions of this type.
      var request = mySession.VirtualMachine.CreateExceptionRequest(type, true, true);
      if (mySession.VirtualMachine.Version.AtLeast(2, 25))
      {
        request.IncludeSubclasses = includeSubclasses;
      }

      return request;
    }

    [NotNull]
    private EventRequest CreateBreakpointRequest([NotNull] MethodMirror method, int ilOffset)
    {
      return mySession.VirtualMachine.CreateBreakpointRequest(method, ilOffset);
    }

    [NotNull]
    private EventRequest CreateBreakpointRequest([NotNull] Location location)
    {
      return mySession.VirtualMachine.CreateBreakpointRequest(location);
    }

    /// <summary>
    /// Pairs a candidate method mirror with whether it came from internal documents and the nearest
    /// matching location; a null Location means the request is made on the method and an IL offset.
    /// </summary>
    private class LocationResolveInfo
    {
      [NotNull]
      public MethodMirror MethodMirror { get; }
      public bool IsInternal { get; }

      [CanBeNull]
      public Location Location { get; }

      public LocationResolveInfo([NotNull] MethodMirror methodMirror, bool isInternal, [CanBeNull] Location location)
      {
        MethodMirror = methodMirror;
        IsInternal = isInternal;
        Location = location;
      }
    }
  }
}
