using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Microsoft.Diagnostics.Runtime;
using Mono.Debugging.Client.Events;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// A dump opened as a debuggee: its process reports no events, so its application domains, assemblies, modules and
  /// threads are handed to the session's event processor as if they had just loaded; the session then stops in it.
  /// </summary>
  public class DumpSession
  {
    private readonly ICorDebugProcess myProcess;
    private readonly CorDebuggerSession mySession;
    private readonly IDataReader myReader;
    private readonly List<ICorDebugModule> myModules = new List<ICorDebugModule>();
    private List<ICorDebugThread> myThreads = new List<ICorDebugThread>();

    public DumpSession(ICorDebugProcess process, CorDebuggerSession session, IDataReader reader)
    {
      myProcess = process;
      mySession = session;
      myReader = reader;
    }

    public void NotifyEventProcessor()
    {
      var processor = mySession.EventProcessor;
      mySession.OnDebuggerOutput(false, $"Opened the dump {myReader.DisplayName} of process {myReader.ProcessId}");
      myProcess.EnumerateAppDomains(out var appDomains).AssertSucceeded("process.EnumerateAppDomains");
      foreach (var appDomain in appDomains.ToList((ICorDebugAppDomainEnum e, uint n, ICorDebugAppDomain[] a, out uint f) => e.Next(n, a, out f)))
      {
        processor.OnCreateAppDomain(new CorAppDomainEventArgs { AppDomain = appDomain, CallbackType = ManagedCallbackType.OnCreateAppDomain });
        appDomain.EnumerateAssemblies(out var assemblies).AssertSucceeded("appDomain.EnumerateAssemblies");
        foreach (var assembly in assemblies.ToList((ICorDebugAssemblyEnum e, uint n, ICorDebugAssembly[] a, out uint f) => e.Next(n, a, out f)))
        {
          processor.OnAssemblyLoad(new CorAssemblyEventArgs { Assembly = assembly, CallbackType = ManagedCallbackType.OnAssemblyLoad });
          assembly.EnumerateModules(out var modules).AssertSucceeded("assembly.EnumerateModules");
          foreach (var module in modules.ToList((ICorDebugModuleEnum e, uint n, ICorDebugModule[] a, out uint f) => e.Next(n, a, out f)))
          {
            processor.OnModuleLoad(new CorModuleEventArgs { Module = module, AppDomain = appDomain, CallbackType = ManagedCallbackType.OnModuleLoad });
            myModules.Add(module);
          }
        }
      }
      myThreads = myProcess.GetThreads();
      foreach (var thread in myThreads)
        processor.OnCreateThread(new CorThreadEventArgs { Thread = thread, CallbackType = ManagedCallbackType.OnCreateThread });
    }

    /// <summary>
    /// Loads the modules' symbols from wherever they are found, and gives the stop the IDE shows: on the thread that
    /// was throwing when the dump was taken, else on the first thread.
    /// </summary>
    public TargetEventArgs UpdateSymbolsAndCreateTargetEventNavigate()
    {
      foreach (var module in myModules)
        mySession.AppDomainsManager.TryGetModuleInfo(module)?.Symbols.Load(SymbolsSearchPlace.All);

      var throwing = mySession.SosHost.GetRuntime()?.Threads.FirstOrDefault(thread => thread.CurrentException != null)?.OSThreadId;
      var stopped = myThreads.FirstOrDefault(thread => throwing != null && thread.GetThreadId() == throwing) ?? myThreads.FirstOrDefault();
      mySession.ResetTimeStampHandlesAndThreads();
      var corThread = CorThread.Create(stopped);
      mySession.ThreadsManager.SetActiveThread(corThread);
      return new TargetEventArgs(throwing != null ? TargetEventType.ExceptionThrown : TargetEventType.TargetStopped)
      {
        Process = mySession.GetProcessInfo(),
        Thread = mySession.ThreadsManager.GetThread(corThread)
      };
    }
  }
}
