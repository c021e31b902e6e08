/*
 * Serves runtime attach requests that arrive from the debugger worker over an Rd model. Initialize
 * registers an async handler that looks up the requested browser, page and runtime in the shared
 * BrowserHubState and throws a distinct exception for the first one it cannot find. Once all three
 * are found, it builds a Chromium Mono runtime, adds it to the page's connected runtimes and
 * returns that runtime's Rd model. Asset lookup uses a static web assets manifest found for the
 * output assembly when one exists, and otherwise only the output folder.
 */
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Chromium;
using JetBrains.Debugger.BrowserHub.Exceptions;
using JetBrains.Debugger.BrowserHub.Js;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Debugger.BrowserHub.StaticWebAssets;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Rd.Impl;
using static JetBrains.Rd.Impl.SocketWire;
using JetBrains.Rd.Tasks;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Server = JetBrains.Rd.Impl.SocketWire.Server;

namespace JetBrains.Debugger.BrowserHub.Host;

public class DebuggerWorkerHost
{
    private readonly int port;
    private readonly DebuggerWorkerToBrowserHubModel model;
    private readonly BrowserHubState browserHubState;
    /// <summary>
    /// Passed to every runtime this host creates, together with hostLifetime.
    /// </summary>
    private readonly IScheduler rdScheduler;
    private readonly Lifetime hostLifetime;
    private readonly ILogger myLogger;

    public DebuggerWorkerHost(int port, DebuggerWorkerToBrowserHubModel model, BrowserHubState state,
        IScheduler rdScheduler, Lifetime hostLifetime)
    {
        this.port = port;
        this.model = model;
        browserHubState = state;
        this.rdScheduler = rdScheduler;
        this.hostLifetime = hostLifetime;
        myLogger = Logger.GetLogger<DebuggerWorkerHost>();
    }

    public int Port => port;

    public void Initialize()
    {
        // Initialize must run once after construction so that attach calls have a handler; the
        // factory calls it before it hands the host out.
        model.AttachToRuntime.SetAsync(HandleAttachToRuntime);

        return;

        // The runtime created here is bound to hostLifetime, so it outlives this single request.
        async Task<RdMonoRuntime> HandleAttachToRuntime(Lifetime e, RdRuntimeAttachRequest request)
        {
            var logger = myLogger.GetSublogger(nameof(HandleAttachToRuntime));

            (var browserId, var pageId, var runtimeId, var generation, var appEnvInfo) = request;
            logger.Info(
                $"Received Mono Wasm attach request for runtime '{browserId}', page '{pageId}', browser '{runtimeId}'...");

            var browser = browserHubState.ConnectedBrowsers.FirstOrDefault(
                browser => browser.BrowserId == browserId);

            if (browser == null)
            {
                logger.Error($"Browser with ID '{browserId}' wasn't found.");
                throw new WasmMonoBrowserNotFoundException(browserId);
            }

            var page = browser.ConnectedPages.FirstOrDefault(page => page.PageId == pageId);

            if (page == null)
            {
                logger.Error($"Page with ID '{pageId}' wasn't found.");
                throw new WasmMonoPageNotFoundException(pageId);
            }

            // A runtime must match on both id and generation, so a runtime whose id matches but
            // whose generation differs is rejected as not found.
            if (!page.AvailableMonoRuntimes.Any(
                    runtimeInfo => runtimeInfo.RuntimeId == runtimeId && runtimeInfo.Generation == generation))
            {
                logger.Error($"Runtime with ID '{runtimeId}' wasn't found.");
                throw new WasmMonoRuntimeNotFoundException(runtimeId);
            }

            // Nothing is created until all three lookups have passed.
            var monoRuntime = await CreateMonoRuntime().ConfigureAwait(false);

            // The runtime is registered on the page before its model is returned to the caller.
            page.ConnectedMonoRuntimes.Add(monoRuntime);

            return monoRuntime.Rd;

            async Task<MonoRuntime> CreateMonoRuntime()
            {
                // Only Chromium pages are supported; any other page type throws.
                if (page is not ChromiumConnectedPage chromiumPage)
                    throw new WasmUnknownConnectedPageType(page.GetType());

                // One factory instance is shared by the messenger and the runtime, so both build
                // commands for the same runtime id.
                var runtimeJsCommandFactory = CreateRuntimeJsCommandFactory();
                var messenger = new ChromiumMonoMessenger(runtimeJsCommandFactory, chromiumPage.PageClient);

                return await ChromiumMonoRuntime.CreateAsync(
                        runtimeId, generation, runtimeJsCommandFactory, chromiumPage,
                        messenger,
                        new WasmMonoCommandAdapter(messenger, CreateAssetResolver()),
                        rdScheduler, hostLifetime)
                    .ConfigureAwait(false);
            }

            // A runtimeId equal to UnifiedRuntimeId gets the unified factory; any other id gets a
            // dedicated factory bound to that id.
            IRuntimeJsCommandFactory CreateRuntimeJsCommandFactory() =>
                runtimeId == UnifiedRuntimeJsCommandFactory.UnifiedRuntimeId
                    ? new UnifiedRuntimeJsCommandFactory()
                    : new DedicatedRuntimeJsCommandFactory(runtimeId);

            // With a manifest, the manifest resolver is built over an output-folder resolver for
            // the same assembly path; without one, the output-folder resolver is used alone.
            IAssetResolver CreateAssetResolver()
            {
                var staticWebAssetsManifest =
                    LoadStaticWebAssetsManifest(FileSystemPath.Parse(
                        appEnvInfo.OutputAssemblyPath, FileSystemPathInternStrategy.Agnostic));

                if (staticWebAssetsManifest == null)
                    myLogger.Warn($"Manifest file not found for asembly '{appEnvInfo.OutputAssemblyPath}'");

                return staticWebAssetsManifest == null
                    ? new OutputFolderAssetResolver(FileSystemPath.Parse(
                        appEnvInfo.OutputAssemblyPath, FileSystemPathInternStrategy.Agnostic))
                    : new ManifestAssetResolver(
                        staticWebAssetsManifest,
                        new OutputFolderAssetResolver(
                            FileSystemPath.Parse(appEnvInfo.OutputAssemblyPath, FileSystemPathInternStrategy.Agnostic)));
            }

            // Returns null when no manifest path is located; errors from opening or parsing the
            // file propagate out of the attach handler.
            Manifest? LoadStaticWebAssetsManifest(FileSystemPath outputAssemblyPath)
            {
                string? manifestPath = ManifestPathLocator.FindByAssemblyPath(outputAssemblyPath.FullPath);

                if (manifestPath == null)
                    return null;

                // The stream is disposed as soon as Parse returns.
                using var manifestStream = File.OpenRead(manifestPath);
                return ManifestProvider.Parse(manifestStream);
            }
        }
    }
}
