/*
 * Keeps the debugger session's record of loaded assemblies and modules in step with Mono
 * soft-debugger runtime events: VM start, assembly load and unload, and type load. Every load path
 * goes through ProcessLoadedAssemblyIfNeeded, which marks the assembly in a shared processed set
 * under a write lock, reports it, resets the domain's method cache, creates assembly and module
 * info, raises a module-loaded event and binds breakpoints. Unload undoes this only for assemblies
 * in that set, and always drops the assembly from the set at the end. The load, unload and
 * type-load handlers log failures instead of rethrowing them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Collections.Synchronized;
using JetBrains.Core;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Evaluation.RuntimeInvocation;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.RuntimeInvocation;
using Mono.Debugging.Soft.Utils;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftAssemblyEventsProcessor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SoftAssemblyEventsProcessor>();
    /// <summary>
    /// Assemblies already handled, shared by the load and unload paths. It is also read without the
    /// lock for a fast early exit.
    /// </summary>
    private readonly SynchronizedSet<AssemblyMirror> myProcessedAssemblies = new(MirrorEqualityComparer<Mirror>.Instance);
    /// <summary>
    /// Supports recursion, so the same thread can take the write lock again if processing re-enters
    /// ProcessLoadedAssemblyIfNeeded.
    /// </summary>
    private readonly ReaderWriterLockSlim myProcessAssemblyLock = new(LockRecursionPolicy.SupportsRecursion);

    [Injected]
    [CanBeNull]
    public SoftDebuggerSession Session { get; protected internal set; }

    [Injected]
    [CanBeNull]
    public HeuristicPathResolver HeuristicPathResolver { get; protected internal set; }

    [Injected]
    [NotNull]
    public IDebuggerMethodResolver MethodResolver { get; protected internal set; }

    /// <summary>
    /// Processes the loaded assembly and then its domain's corlib, each at most once.
    /// </summary>
    public void HandleAssemblyLoadEvents([NotNull] AssemblyLoadEvent @event)
    {
      var assembly = @event.Assembly;

      try
      {
        ourLogger.Trace($"HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName} started");

        var corlib = assembly.Domain.Corlib;

        ProcessLoadedAssemblyIfNeeded(assembly);
        ProcessLoadedAssemblyIfNeeded(corlib);
      }
      catch (CommandException e)
        when (e.ErrorCode == ErrorCode.ERR_UNLOADED)
      {
        // ERR_UNLOADED means the assembly or its domain went away before it could be queried, so
        // this is logged quietly rather than as an error.
        ourLogger.LogExceptionSilently(e);
      }
      catch (Exception e)
      {
        ourLogger.Error(e, $"Failed to HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName}");
      }
      finally
      {
        ourLogger.Trace($"HandleAssemblyLoadEvents for assembly: {assembly.GetName()} for AppDomain {assembly.Domain.FriendlyName} Ended");
      }
    }

    /// <summary>
    /// Reverses the load bookkeeping for an assembly that ProcessLoadedAssemblyIfNeeded handled.
    /// </summary>
    public void HandleAssemblyUnloadEvents(AssemblyUnloadEvent @event)
    {
      var assembly = @event.Assembly;

      try
      {
        // Unloads of assemblies that were never processed, such as skipped evaluation assemblies,
        // are ignored. The finally block still runs after this return.
        if (!myProcessedAssemblies.Contains(assembly))
        {
          return;
        }

        ourLogger.Trace($"HandleAssemblyUnloadEvents for assembly {assembly} for AppDomain {assembly.Domain.FriendlyName} Started");

        // Read once so the same value goes into both the event args and the output message.
        var assemblyLocation = assembly.Location;

        if (Session.AssemblyFilters is not null)
        {
          var index = Session.AssemblyFilters.IndexOf(assembly);
          if (index != -1)
            Session.AssemblyFilters.RemoveAt(index);
        }

        // Null when no assembly info or module info was recorded for this assembly.
        var moduleInfo = Session.AppDomainsManager.TryGetAssemblyInfo(assembly)?.TryGetModuleInfo(assembly.ManifestModule);
        if (moduleInfo is null)
          // We need to unwind AssemblyInfo, ProcessInfo, and AppDomainInfo only when we actually handled their loads
          return;

        var args = new ModuleLoadedEventArgs(moduleInfo, assemblyLocation, assembly.Domain.FriendlyName);
        Session.RaiseModuleUnloaded(args);

        Session.AppDomainsManager.RemoveAssemblyInfo(assembly);

        Session.OnDebuggerOutput(false, $"Unloaded assembly: {assemblyLocation ?? "<unknown>"}");
      }
      catch (Exception e)
      {
        ourLogger.Error(e, $"Failed to HandleAssemblyUnloadEvents");
      }
      finally
      {
        ourLogger.Trace("HandleAssemblyUnloadEvents Ended");

        // now we can remove this assembly from processed assemblies
        myProcessedAssemblies.Remove(assembly);
      }
    }

    /// <summary>
    /// The processed set is checked twice, once before and once after taking the write lock.
    /// Concurrent callers therefore process a given assembly only once, while callers for
    /// assemblies already seen skip the lock.
    /// </summary>
    internal void ProcessLoadedAssemblyIfNeeded([NotNull] AssemblyMirror assembly)
    {
      if (myProcessedAssemblies.Contains(assembly))
        return; // already processed

      var assemblyName = assembly.GetName();
      // Evaluation-generated assemblies are never added to the set, so this name check repeats on
      // every call for them.
      if (assemblyName.FullName.StartsWith("___GeneratedEvaluationAssembly___"))
      {
        ourLogger.Trace($"Skip assembly {assemblyName.FullName}");
        return;
      }

      using var _ = myProcessAssemblyLock.UsingWriteLock();
      // double checked lock
      if (myProcessedAssemblies.Contains(assembly))
        return; // already processed

      var appDomain = assembly.Domain;
      var appDomainName = appDomain.FriendlyName;

      try
      {
        ourLogger.Trace($"Process Loaded Assembly: {assemblyName} for AppDomain: {appDomainName} Started");
        // The assembly is marked before the work below. If any later step throws, the assembly
        // stays marked and is not retried until it unloads.
        myProcessedAssemblies.Add(assembly);

        var fileLocation = assembly.Location;

        // For example, if UpdateAssemblyFilters returns false and UserAssemblyNames is set, the
        // output line ends with " [External]". If UserAssemblyNames is null, no label is added.
        var externalLocationLabel = !Session.UpdateAssemblyFilters(assembly) && Session.UserAssemblyNames is not null
          ? " [External]"
          : "";

        Session.OnDebuggerOutput(false, $"Loaded assembly: {fileLocation}{externalLocationLabel}");

        // This warns only when all of these hold: there is no .mdb next to the file, there is a
        // .pdb, the protocol version is below 2.16, the assembly isn't ignored, and experimental
        // full pdb support is off.
        if (!File.Exists(fileLocation + ".mdb") && File.Exists(Path.ChangeExtension(fileLocation, "pdb")) &&
            !Session.VirtualMachine.Version.AtLeast(2, 16) && !ShouldIgnoreFullPdbWarnings(assemblyName) && !Session.IsExperimentalFullPdbSupportEnabled())
          Session.RaiseTargetNotificationSent(new NotificationEventArgs(
              $"Debug symbols for assembly '{assemblyName.Name}' could not be loaded correctly. Old versions of Mono runtime don't support .pdb files",
              NotificationType.Warning));

        // clear method cache of the AppDomain
        ((SoftDebuggerMethodResolver) MethodResolver).ResetCache(appDomain);

        // Reuses existing info if another path already created it, so the module-loaded event is
        // built from a single module info object.
        var appDomainInfo = Session.AppDomainsManager.GetOrCreateAssemblyInfo(assembly);
        var moduleInfo = appDomainInfo.GetOrCreateModuleInfo(assembly.ManifestModule);

        var args = new ModuleLoadedEventArgs(moduleInfo, fileLocation, appDomainName);

        Session.RaiseModuleLoaded(args);

        var symbols = moduleInfo.Symbols.GetInternalSymbolsInfo();
        if (symbols.AreLoaded)
        {
          // Document URLs from loaded symbols feed the heuristic resolver only when the option is
          // on.
          if (Session.Options.EnableHeuristicPathResolve)
          {
            var docs = moduleInfo.Symbols.GetDocuments().Select(doc => doc.Url);
            HeuristicPathResolver.AddDocumentInfos(docs);
          }
        }

        // main module for set exact breakpoint to main method
        Session.BreakpointsManager.BindBreakEventsForModule(assembly.ManifestModule, Session.Options.EnableExternalSourceDebug);

        // From protocol version 2.16, .pdb files are read, but full (non-portable) ones still
        // trigger a balloon warning under the same ignore and experimental checks.
        if (Session.VirtualMachine.Version.AtLeast(2, 16) && symbols.AreLoaded && symbols.IsPdb() && !symbols.IsPortable() &&
            !ShouldIgnoreFullPdbWarnings(assemblyName) && !Session.IsExperimentalFullPdbSupportEnabled())
          Session.RaiseTargetNotificationSent(new NotificationEventArgs(
              $"Debug symbols for assembly '{assemblyName.Name}' could not be loaded correctly. Mono runtime doesn't support the full pdb format.",
              NotificationType.Warning, useBalloon: true));

        ourLogger.Trace($"Process Loaded Assembly: {assemblyName} for AppDomain: {appDomainName} Ended");
      }
      catch (Exception e)
      {
        ourLogger.Error(e, $"Process Loaded Assembly: {assemblyName} for AppDomain: {appDomainName} Failed");
      }
    }

    /// <summary>
    /// The order matters: the session is marked started, breakpoints are initialised against
    /// corlib, ProcessStarted fires, and only then is corlib processed. Unlike the other handlers,
    /// this one has no exception handling.
    /// </summary>
    public void HandleVmStartEvents()
    {
      ourLogger.Trace("HandleVMStartEvents started");

      Session.OnStarted();

      var corlib = Session.VirtualMachine.RootDomain.Corlib;
      ourLogger.Info($"{nameof(VersionInfo.VMVersion)}: {Session.VirtualMachine.Version.VMVersion}, Protocol Version: {Session.VirtualMachine.Version}");

      // assemblies were already loaded, so we should initialize our structures properly
      Session.BreakpointsManager.HandleVMStart(Session, corlib);

      Session.SoftRuntimeEventsManager.ProcessStarted.Fire(Unit.Instance);

      ProcessLoadedAssemblyIfNeeded(corlib);

      ourLogger.Trace("HandleVMStartEvents ended");
    }

    /// <summary>
    /// The type's assembly is processed before the type is recorded and its breakpoints are bound.
    /// If an exception occurs before the AlreadyLoadedTypes check, typeAlreadyLoaded stays false.
    /// </summary>
    public void HandleTypeLoadEvents([NotNull] TypeLoadEvent @event, out bool typeAlreadyLoaded)
    {
      var typeMirror = @event.Type;
      typeAlreadyLoaded = false;

      try
      {
        ourLogger.Trace($"HandleTypeLoadEvents for type:{typeMirror.FullName} Started");

        ProcessLoadedAssemblyIfNeeded(typeMirror.Assembly);
        SoftDebuggerAppDomainsInfoUtil.ProcessType(Session.AppDomainsManager, typeMirror);

        ourLogger.Trace($"Try bind breakpoints for type: {typeMirror.FullName}");

        Session.BreakpointsManager.BindBreakEventsForType(typeMirror);

        if (Session.TypeLoadManager.AlreadyLoadedTypes.Contains(typeMirror))
          typeAlreadyLoaded = true;

        Session.SoftRuntimeEventsManager.TypeLoaded.Fire(@event.Type);
      }
      catch (Exception e)
      {
        ourLogger.Error(e, $"Failed to HandleTypeLoadEvents for type: {typeMirror.FullName}");
      }
      finally
      {
        ourLogger.Trace($"HandleTypeLoadEvents for type: {typeMirror.FullName} Ended");
      }
    }

    /// <summary>
    /// Subclasses can widen this. By default it matches only nunit.framework, ignoring case.
    /// </summary>
    protected virtual bool ShouldIgnoreFullPdbWarnings(AssemblyName assemblyName)
    {
      return assemblyName.Name.Equals("nunit.framework", StringComparison.OrdinalIgnoreCase);
    }
  }
}
