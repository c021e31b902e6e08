using System.Net;
using System.Net.Sockets;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugger.Soft;
using Mono.Debugging.Soft.TypeLoadHelp;

namespace Mono.Debugging.Soft
{
  /// <summary>
  /// One debugging session of a Mono runtime through its soft debugger agent. The session's components
  /// reach the runtime through <see cref="VirtualMachine"/>.
  /// </summary>
  public class SoftDebuggerSession
  {
    public SoftDebuggerSession(Lifetime lifetime, ILogger logger)
    {
      Lifetime = lifetime;
      Logger = logger;
    }

    public Lifetime Lifetime { get; }

    public ILogger Logger { get; }

    /// <summary>Null until <see cref="Connect"/>; the runtime stays suspended at its start event until resumed.</summary>
    public VirtualMachine VirtualMachine { get; private set; }

    public bool HasExited { get; private set; }

    /// <summary>Asks the runtime for the type loads that break events need; null until <see cref="Connect"/>.</summary>
    public SoftDebuggerTypeLoadManager TypeLoadManager { get; private set; }

    public bool AllTypeLoadEventsEnabled => TypeLoadManager.AllTypeLoadEventsEnabled;

    public void EnableAllTypeLoadEvents() => TypeLoadManager.EnableAllTypeLoadEvents();

    /// <summary>
    /// Connects to a runtime started with --debugger-agent=transport=dt_socket,server=y at the end point;
    /// the connection is dropped when the session's lifetime ends.
    /// </summary>
    public void Connect(IPEndPoint endPoint)
    {
      // The library's Connect goes through a delegate's BeginInvoke, which .NET doesn't run: its socket path is called directly.
      var socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      VirtualMachine = VirtualMachineManager.ConnectInternal(socket, null, endPoint, null);
      TypeLoadManager = new SoftDebuggerTypeLoadManager(VirtualMachine);
      Logger.Info($"Connected to {VirtualMachine.Version.VMVersion}, protocol {VirtualMachine.Version.MajorVersion}.{VirtualMachine.Version.MinorVersion}");
      Lifetime.OnTermination(() =>
      {
        if (!HasExited) VirtualMachine.Detach();
      });
    }

    public void Resume() => VirtualMachine.Resume();

    /// <summary>Called when the runtime reports its death or the connection drops.</summary>
    public void OnExited() => HasExited = true;
  }
}
