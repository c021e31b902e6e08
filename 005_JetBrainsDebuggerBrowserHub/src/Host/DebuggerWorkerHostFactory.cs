/*
 * Builds one debugger worker host per call. Each host gets a lifetime nested in the process
 * lifetime, its own dispatcher thread, and an Rd socket server on loopback, and the protocol,
 * model and host are built on these. When a connected client disconnects, the whole host lifetime
 * is terminated, which ends the server, the scheduler and everything bound to them. Callers read
 * the server's port from the returned host.
 */
using System.Net;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using static JetBrains.Rd.Impl.SocketWire;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Server = JetBrains.Rd.Impl.SocketWire.Server;

namespace JetBrains.Debugger.BrowserHub.Host;

public class DebuggerWorkerHostFactory
{
    private readonly BrowserHubState browserHubState;
    private readonly Lifetime processLifetime;
    private readonly ILogger myServiceLogger;

    public DebuggerWorkerHostFactory(BrowserHubState state, Lifetime processLifetime)
    {
        browserHubState = state;
        this.processLifetime = processLifetime;
        myServiceLogger = Logger.GetLogger<DebuggerWorkerHostFactory>();
    }

    public DebuggerWorkerHost Create()
    {
        var logger = myServiceLogger.GetSublogger(nameof(Create));
        var hostLifetime = processLifetime.CreateNested();

        var name = "DebuggerWorkerHost";
        // Port 0 lets the OS choose a free port; wire.Port reports the one actually bound.
        var endpoint = new IPEndPoint(IPAddress.Loopback, 0);
        // The dispatcher thread stops when hostLifetime ends.
        var rdScheduler = SingleThreadScheduler.RunOnSeparateThread(hostLifetime.Lifetime, $"{name}.Dispatcher");

        logger.Info($"Starting Rd server on {endpoint} for '{name}'...");
        var wire = new Server(hostLifetime.Lifetime, rdScheduler, endpoint, name: $"{name}.Server");

        logger.Info($"Initializing Rd protocol for '{name}'...");
        var protocol = new Protocol(
            $"{name}.Protocol",
            new Serializers(),
            new Identities(IdKind.Server),
            rdScheduler,
            wire,
            hostLifetime.Lifetime);

        // WhenTrue gives a lifetime for each connected period, and its end tears down the host, so
        // the host does not wait for a new client.
        wire.Connected.WhenTrue(hostLifetime.Lifetime, (connectionLifetime) =>
        {
            connectionLifetime.OnTermination(() =>
            {
                logger.Info($"Terminating server for {protocol.Name} because client has been disconnected.");
                hostLifetime.Terminate();
            });
        });

        var debuggerWorkerToBrowserHubModel = new DebuggerWorkerToBrowserHubModel(hostLifetime.Lifetime, protocol);

        // wire.Port is read after the server is built so that it carries the assigned port, not 0.
        var debuggerWorkerHost = new DebuggerWorkerHost(
            wire.Port, debuggerWorkerToBrowserHubModel, browserHubState, rdScheduler, hostLifetime.Lifetime);
        // The attach handler is registered before the host is returned to the caller.
        debuggerWorkerHost.Initialize();

        logger.Info($"Debugger worker host initialized at port '{wire.Port}'.");
        return debuggerWorkerHost;
    }
}
