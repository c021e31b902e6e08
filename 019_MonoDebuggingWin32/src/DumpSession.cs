using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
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
      var hr = myProcess.EnumerateAppDomains(out var appDomains);
      foreach (var appDomain in ToList<ICorDebugAppDomain>(hr, "process.EnumerateAppDomains", next => (appDomains.Next(1, next, out var fetched), fetched)))
      {
        processor.OnCreateAppDomain(new CorAppDomainEventArgs { AppDomain = appDomain, CallbackType = ManagedCallbackType.OnCreateAppDomain });
        hr = appDomain.EnumerateAssemblies(out var assemblies);
        foreach (var assembly in ToList<ICorDebugAssembly>(hr, "appDomain.EnumerateAssemblies", next => (assemblies.Next(1, next, out var fetched), fetched)))
        {
          processor.OnAssemblyLoad(new CorAssemblyEventArgs { Assembly = assembly, CallbackType = ManagedCallbackType.OnAssemblyLoad });
          hr = assembly.EnumerateModules(out var modules);
          foreach (var module in ToList<ICorDebugModule>(hr, "assembly.EnumerateModules", next => (modules.Next(1, next, out var fetched), fetched)))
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

    /// <summary>The enumerator's items, one at a time, once the call that gave it succeeded.</summary>
    private static List<T> ToList<T>(int hr, string call, Func<T[], (int hr, uint fetched)> next)
    {
      hr.AssertSucceeded(call);
      var items = new List<T>();
      var one = new T[1];
      while (next(one) is var (nextHr, fetched) && nextHr >= 0 && fetched == 1)
        items.Add(one[0]);
      return items;
    }
  }
}
