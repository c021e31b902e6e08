/*
 * Connects to an already running Chromium browser through the DevTools port file in its user
 * profile folder, keeps a live list of its page targets, and serves the frontend's attach,
 * close-page and close-browser calls over Rd. CreateAsync reads the port file with retries, builds
 * a WebSocket endpoint, opens the protocol client and an HTTP client on the same port, then fills
 * AvailablePages before subscribing to title/URL updates and target created, destroyed and crashed
 * events. Shared state is the base class's AvailablePages and ConnectedPages lists plus a nested
 * lifetime definition. That definition is terminated on disconnect or on a close-browser request,
 * which also disposes the protocol client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Core;
using JetBrains.Debugger.BrowserHub.Exceptions;
using JetBrains.Debugger.BrowserHub.Model;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Util;
using JetBrains.Util.Logging;
using ChromeProtocol.Domains;
using static ChromeProtocol.Domains.Target;
using ChromeProtocol.Runtime.Messaging;
using Polly;

namespace JetBrains.Debugger.BrowserHub.Chromium
{
    /// <summary>
    /// Instances come only from CreateAsync because the constructor is private.
    /// </summary>
    public class ChromiumBrowserInstance : BrowserInstance
    {
        public string UserProfileFolder { get; }

        private readonly IProtocolClient myClient;
        private readonly ChromiumClientFactory myClientFactory;
        private readonly ChromiumHttpClient myHttpClient;
        private readonly ILogger myLogger;
        /// <summary>
        /// Owns this instance's lifetime; the protocol client and the target tracker subscription
        /// are bound to it.
        /// </summary>
        private readonly LifetimeDefinition myLifetimeDef;
        private ChromiumBrowserInstance(
            string browserId, string userProfileFolder, 
            IProtocolClient client, ChromiumClientFactory clientFactory, ChromiumHttpClient httpClient,
            ILogger logger, LifetimeDefinition lifetimeDef) : base(browserId, lifetimeDef.Lifetime)
        {
            myClient = client;
            myClientFactory = clientFactory;
            myHttpClient = httpClient;
            myLogger = logger;
            myLifetimeDef = lifetimeDef;
            UserProfileFolder = userProfileFolder;
        }

        public static async Task<ChromiumBrowserInstance> CreateAsync(
            string browserId, string userProfileFolder,
            ChromiumClientFactory clientFactory,
            Lifetime parentLifetime)
        {
            // A nested lifetime ends when the parent ends, but can also be terminated on its own
            // by disconnect or CloseBrowser.
            var lifetimeDef = parentLifetime.CreateNested();
            var lifetime = lifetimeDef.Lifetime;
            var logger = Logger.GetLogger<ChromiumBrowserInstance>();
            var createAsyncLogger = logger.GetSublogger(nameof(CreateAsync));
            createAsyncLogger.Info("Creating Chromium browser instance...");

            var endpoint = await ExtractDebuggingEndpointAsync(userProfileFolder, logger).ConfigureAwait(false);
            createAsyncLogger.Info($"Extracted browser debugging URI: {endpoint}");

            var client = await clientFactory.CreateBrowserClientAsync(endpoint).ConfigureAwait(false);
            // Registering the client on the lifetime means terminating myLifetimeDef also disposes
            // the connection.
            lifetime.AddDispose(client);

            // The HTTP endpoints share the port read from the port file, so both clients reach the
            // same browser.
            var httpClient = new ChromiumHttpClient(endpoint.Port);
            var browserHubDispatcher = new ChromiumBrowserInstance(browserId, userProfileFolder, client, clientFactory, httpClient, logger, lifetimeDef);
            await browserHubDispatcher.InitializeRdAsync().ConfigureAwait(false);

            // Materialized once because the list is both logged and copied into AvailablePages.
            var pages = (await browserHubDispatcher.LoadInitialAvailablePages(client, lifetime).ConfigureAwait(false)).ToList();
            createAsyncLogger.Info("Available pages: \n\t- " + string.Join("\n\t- ", pages.Select(page => page.Url.Value)));

            // Clearing first leaves AvailablePages holding exactly the pages just loaded.
            browserHubDispatcher.AvailablePages.Clear();
            browserHubDispatcher.AvailablePages.AddRange(pages);

#pragma warning disable 618
            createAsyncLogger.Info("Creating target info tracker...");
            // Warning 618 flags an obsolete member; the tracker pushes title and URL changes into
            // existing PageInfo entries for as long as the lifetime lives.
            ChromiumTargetInfoTracker.Subscribe(httpClient, lifetime).Advise(lifetime, info => browserHubDispatcher.HandleTargetInfoChanged(info.Id, info.Type, info.Title, info.Url));
#pragma warning restore 618
            // Event listeners start after the initial load, so the TargetCreated handler must skip
            // ids that are already listed.
            browserHubDispatcher.InitializeTargetListeners();
            return browserHubDispatcher;
        }

        /// <summary>
        /// Any exception triggers a retry, up to 5 retries 2000 ms apart: at most 6 reads and about
        /// 10 s of waiting, which covers a port file the browser has not written yet.
        /// </summary>
        private static readonly AsyncPolicy ourPortReaderRetryPolicy =
            Policy.Handle<Exception>().WaitAndRetryAsync(5, _ => TimeSpan.FromMilliseconds(2000));

        private static async Task<Uri> ExtractDebuggingEndpointAsync(string userProfileFolder, ILogger logger)
        {
            var funcLogger = logger.GetSublogger(nameof(ExtractDebuggingEndpointAsync));
            funcLogger.Info("Obtaining endpoint port and path from DevToolsActivePort file...");
            // The synchronous read runs inside the policy delegate, so a missing or short port
            // file is retried rather than failing at once.
            var (port, path) = await ourPortReaderRetryPolicy.ExecuteAsync(() => Task.FromResult(GetPortFileContents(userProfileFolder))).ConfigureAwait(false);
            funcLogger.Info($"Port: {port}");
            funcLogger.Info($"Path: {path}");

            var uri = ConstructWsUrl(port, path);
            funcLogger.Info($"Constructed endpoint: {uri}");
            return uri;
        }

        private static Uri ConstructWsUrl(string port, string path)
        {
            // 127.0.0.1 is preferred to localhost because it can't be hijacked by a different process. If
            // DevTools is going off of a localhost connection, it will check the host header sent.
            return new Uri($"ws://127.0.0.1:{port}{path}");
        }

        /// <summary>
        /// Line one of DevToolsActivePort is the port and line two the WebSocket path; an empty
        /// file throws explicitly and a one-line file throws on the second index, and the retry
        /// policy catches both.
        /// </summary>
        private static (string port, string wsPath) GetPortFileContents(string userDataDir)
        {
            var devToolsActivePersistedPortFile = Path.Combine(userDataDir, "DevToolsActivePort");
            var portFileLines = File.ReadAllLines(devToolsActivePersistedPortFile);

            return portFileLines.Any() ? (portFileLines[0], portFileLines[1]) : throw new Exception("Port file is empty.");
        }

        private void InitializeTargetListeners()
        {
            // Only "page" targets are tracked; the id check keeps a page already loaded at startup
            // from being added twice.
            myClient.SubscribeAsync<TargetCreated>(async created =>
            {
                var targetInfo = created.TargetInfo;
                if (targetInfo.Type != "page")
                    return;

                if (AvailablePages.Any(page => page.PageId == targetInfo.TargetId.Value))
                    return;

                AvailablePages.Add(await CreatePageAsync(targetInfo, myLifetimeDef.Lifetime).ConfigureAwait(false));
            });

            // A destroyed id that is not in the list is ignored.
            myClient.SubscribeAsync<TargetDestroyed>(async destroyed =>
            {
                var page = AvailablePages.FirstOrDefault(page => page.PageId == destroyed.TargetId.Value);
                if (page != null)
                    AvailablePages.Remove(page);
            });

            // A crashed page is dropped like a destroyed one, and the crash is logged as an error.
            myClient.SubscribeAsync<TargetCrashed>(async crashed =>
            {
                var page = AvailablePages.FirstOrDefault(page => page.PageId == crashed.TargetId.Value);
                if (page != null)
                    AvailablePages.Remove(page);

                myLogger.Error($"Target crashed: {crashed}");
            });
        }

        /// <summary>
        /// GetTargets(null) fetches every target; each page's PageInfo is built concurrently and
        /// tagged with its index among the pages, so pages A, B, C come back as 0, 1, 2 in the
        /// order the browser listed them.
        /// </summary>
        private async Task<IEnumerable<PageInfo>> LoadInitialAvailablePages(IProtocolClient client,
            Lifetime lifetime)
        {
            var targetRequest = await client.SendCommandAsync(GetTargets(null)).ConfigureAwait(false);
            var indexedPages = await Task.WhenAll(targetRequest.TargetInfos.Where(target => target.Type == "page")
                .Select(async (target, i) =>
                {
                    var pageInfo = await CreatePageAsync(target, lifetime).ConfigureAwait(false);
                    return (Index: i, Page: pageInfo);
                })).ConfigureAwait(false);

            return indexedPages.OrderBy(indexedPage => indexedPage.Index).Select(indexedPage => indexedPage.Page).ToList();
        }

        /// <summary>
        /// Binds the three frontend calls on the Rd model from the base class; on disconnect it
        /// reports termination with code 0, and the IsAlive check skips terminating a lifetime that
        /// CloseBrowser already ended.
        /// </summary>
        protected override async Task<RdBrowserInstance> CreateRd()
        {
            var browser = await base.CreateRd().ConfigureAwait(false);
            browser.AttachToPage.SetAsync(HandleAttachToPage);
            browser.ClosePage.SetAsync(HandleClosePage);
            browser.CloseBrowser.SetAsync(HandleCloseBrowser);

            myClient.OnDisconnected += (_, _) =>
            {
                browser.OnTermination(0);
                if (myLifetimeDef.Lifetime.IsAlive)
                    myLifetimeDef.Terminate();
            };
            return browser;
        }

        /// <summary>
        /// Attaching twice to the same id returns the existing connection's Rd; an id missing from
        /// AvailablePages throws WasmMonoPageNotFoundException.
        /// </summary>
        private async Task<RdConnectedPage> HandleAttachToPage(Lifetime lifetime, string pageId)
        {
            var connectedPage = ConnectedPages.FirstOrDefault(r => r.PageId == pageId);
            if (connectedPage != null)
                return connectedPage.Rd;

            var page = AvailablePages.FirstOrDefault(by => by.PageId == pageId);
            if (page == null)
                throw new WasmMonoPageNotFoundException(pageId);

            var newConnectedPage = await ChromiumConnectedPage.CreateAsync(page, myClientFactory, myClient, lifetime).ConfigureAwait(false);
            ConnectedPages.Add(newConnectedPage);
            // The connection removes itself from ConnectedPages when destroyed, so a later attach
            // creates a fresh one.
            newConnectedPage.OnDestroy += _ => ConnectedPages.Remove(newConnectedPage);

            return newConnectedPage.Rd;
        }

        /// <summary>
        /// Closes through the HTTP endpoint; a failed close is only logged as a warning, and
        /// AvailablePages is not changed here.
        /// </summary>
        private async Task<Unit> HandleClosePage(Lifetime lifetime, string pageId)
        {
            myLogger.Info($"Closing page {pageId}...");
            if (await myHttpClient.ClosePageAsync(pageId, lifetime).ConfigureAwait(false))
            {
                myLogger.Info($"Page has been closed successfully.");
            }
            else
            {
                myLogger.Warn($"Page has not been closed.");
            }

            return Unit.Instance;
        }

        /// <summary>
        /// A request after the lifetime has ended returns without contacting the browser; otherwise
        /// Browser.Close is sent, cancellable by the request lifetime, before the instance lifetime
        /// is terminated.
        /// </summary>
        private async Task<Unit> HandleCloseBrowser(Lifetime lifetime, Unit _)
        {
            if (myLifetimeDef.Lifetime.IsNotAlive)
            {
                myLogger.Info("Browser close requested, but browser lifetime has already been disposed. Ignoring.");
                return Unit.Instance;
            }

            myLogger.Info("Closing browser...");
            await myClient.SendCommandAsync(Browser.Close(), cancellationToken: lifetime).ConfigureAwait(false);
            myLogger.Info("Browser has been closed");

            myLifetimeDef.Terminate();
            return Unit.Instance;
        }

        /// <summary>
        /// Updates only pages already in AvailablePages; new pages are added only by the
        /// TargetCreated listener.
        /// </summary>
        private void HandleTargetInfoChanged(string targetId, string type, string title, Uri url)
        {
            if (type != "page")
            {
                myLogger.Info($"Ignoring update for target '{targetId}' because of irrelevant type '{type}'.");
                return;
            }

            var existingPage = AvailablePages.FirstOrDefault(p => p.PageId == targetId);
            if (existingPage is null)
            {
                myLogger.Info($"Ignoring update for target '{targetId}' because we are not connected to it.");
                return;
            }

            existingPage.Title.Set(title);
            existingPage.Url.Set(url.ToString());
        }

        /// <summary>
        /// Copies id, URL and title from the protocol target; the icon URL is set to an empty
        /// string.
        /// </summary>
        private async Task<PageInfo> CreatePageAsync(TargetInfoType targetInfo, Lifetime lifetime)
        {
            var id = targetInfo.TargetId.Value;
            var currentUrl = targetInfo.Url;
            var currentTitle = targetInfo.Title;
            var page = await PageInfo.CreateAsync(
                    id,
                    lifetime)
                .ConfigureAwait(false);
            page.Url.Set(currentUrl);
            page.Title.Set(currentTitle);
            page.IconUrl.Set(string.Empty);
            return page;
        }
    }
}
