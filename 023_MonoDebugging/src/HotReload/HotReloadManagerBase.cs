/*
 * Injects hot reload assemblies into the debugged process. After the process starts, and if hot
 * reload options are set, a subclass places entry points with OnBreakpoint as the callback. When
 * one is hit, each configured assembly file and its pdb are read and loaded through the debugging
 * helper in the stopped frame. Failures are logged, and a failed load also logs the Assembly
 * methods that the helper knows about.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.API.Formatting;

namespace Mono.Debugging.HotReload
{
  public abstract class HotReloadManagerBase<TValue>
    where TValue : class
  {
    private readonly DebuggerSession<TValue> mySession;
    private readonly IDebuggingHelper<TValue> myDebuggingHelper;

    protected ILogger Logger { get; }

    public HotReloadManagerBase(Lifetime lifetime, 
      ILogger logger,
      DebuggerSession<TValue> session, 
      IRuntimeEventsManager runtimeEventsManager,
      IDebuggingHelper<TValue> debuggingHelper)
    {
      Logger = logger;
      mySession = session;
      myDebuggingHelper = debuggingHelper;

      // AdviseOnce means entry points are set for the first process start only.
      runtimeEventsManager.ProcessStarted.AdviseOnce(lifetime, _ =>
      {
        var hotReload = session.Options.HotReload;
        if (hotReload == null)
          return;

        SetEntryPoint(hotReload.EntryPoints, OnBreakpoint);
      });
    }

    /// <summary>
    /// Subclasses must call onBreakpoint with the stopped frame; its bool is the result
    /// OnBreakpoint reports.
    /// </summary>
    protected abstract void SetEntryPoint(List<EntryPoint> entryPoints, Func<Client.CallStacks.IStackFrame, bool> onBreakpoint);

    /// <summary>
    /// Returns true when no options are set or every assembly loads; at the first failure it
    /// returns false and skips the rest, while assemblies loaded earlier stay loaded.
    /// </summary>
    private bool OnBreakpoint(Client.CallStacks.IStackFrame stackFrame)
    {
      var hotReload = mySession.Options.HotReload;
      if (hotReload == null)
        return true;

      foreach (var assembly in hotReload.Assemblies)
      {
        // InjectAssembly catches every error and returns null, so null here covers unreadable
        // files and failed loads alike.
        if (InjectAssembly(stackFrame, assembly) == null)
        {
          Logger.Error($"Could not inject assembly: {assembly}");
          return false;
        }

        Logger.Info($"Injected assembly: {assembly}");
      }
      return true;
    }

    private TValue LoadAssemblyWithDiagnostics(Client.CallStacks.IStackFrame stackFrame,
      byte[] assembly, byte[] symbols)
    {
      try
      {
        return myDebuggingHelper.LoadAssembly(stackFrame, assembly, symbols);
      }
      catch (Exception ex)
      {
        Logger.Error($"Failed to load assembly: {ex}");
        DumpAssemblyMethods(stackFrame);
        // Rethrown so InjectAssembly's catch logs it as well and turns it into null.
        throw;
      }
    }

    private void DumpAssemblyMethods(Client.CallStacks.IStackFrame stackFrame)
    {
      // Reads, through DebuggingHelper's KnownTypes for the frame's app domain, the metadata of
      // the reified Assembly type and lists its methods.
      var methods = ((DebuggingHelper<TValue>) myDebuggingHelper)
        .KnownTypes
        .ForDomain(Client.CallStacks.IStackFrameEx.GetAppDomainId(stackFrame))
        .Assembly
        .ReifiedType
        .MetadataType
        .GetMethods()
        .ToArray();

      var methodsDump = methods
        .Select(x => x.FormatCSharp(new MethodFormattingOptions()))
        .AggregateString("\t" + Environment.NewLine);

      Logger.Info("Methods available on System.Reflection.Assembly: " + Environment.NewLine + methodsDump);
    }

    protected TValue InjectAssembly(Client.CallStacks.IStackFrame stackFrame, string assemblyLocation)
    {
      try
      {
        var fsp = FileSystemPath.TryParse(assemblyLocation, FileSystemPathInternStrategy.None);

        byte[] TryReadSymbols()
        {
          try
          {
            // Symbols are looked for beside the assembly, e.g. App.dll gives App.pdb; any read
            // error yields null and the assembly loads without symbols.
            return fsp.ChangeExtension(".pdb", FileSystemPathInternStrategy.None).ReadAllBytes();
          }
          catch (Exception)
          {
            return null;
          }
        }

        // Unlike symbols, a failure here is not handled locally: it falls to the outer catch and
        // the method returns null.
        var assemblyBytes = fsp.ReadAllBytes();
        var symbolBytes = TryReadSymbols();

        return LoadAssemblyWithDiagnostics(stackFrame, assemblyBytes, symbolBytes);
      }
      catch (Exception e)
      {
        Logger.Error(e, "Failed to inject assembly to target process");
        return null;
      }
    }
  }
}
