/*
 * Connects to one Chromium page target over the debugging protocol and waits out a splash page
 * first if the page URL is one. It then tracks which Mono WebAssembly runtimes the page exposes.
 * CreateAsync builds the page client, resolves the splash, initializes the Rd model (whose
 * CreateRd hooks target-destroyed and top-frame navigation events), ties client disposal to the
 * lifetime and starts a background loop. Once a second the loop collects the present runtimes and
 * diffs them against AvailableMonoRuntimes. Navigation, target destruction and runtime removal
 * fire OnDestroy on the affected connected runtimes and drop them from the shared collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ChromeProtocol.Core;
using ChromeProtocol.Domains;
using ChromeProtocol.Runtime.Messaging;
using ChromeProtocol.Runtime.Messaging.Clients;
using ChromeProtocol.Runtime.Messaging.Extensions;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading.Tasks;
using JetBrains.Util.Logging;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Retry;

using JetBrains.Debugger.BrowserHub.Exceptions;
using JetBrains.Debugger.BrowserHub.Extensions;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Debugger.BrowserHub.State;

namespace JetBrains.Debugger.BrowserHub.Chromium
{
  public class ChromiumConnectedPage : ConnectedPage
  {
    private readonly IProtocolClient myBrowserClient;
    private readonly Lifetime myLifetime;
    private readonly ILogger myLogger;
    private int myGeneration;
    
    public IScopedProtocolClient PageClient { get; }

    /// <summary>
    /// Private, so instances come only from CreateAsync, which finishes splash resolution and Rd
    /// initialization before the page is handed out.
    /// </summary>
    private ChromiumConnectedPage(
      string pageId,
      IScopedProtocolClient pageClient,
      IProtocolClient browserClient, Lifetime lifetime, ILogger logger)
      : base(pageId, lifetime)
    {
      PageClient = pageClient;
      myBrowserClient = browserClient;
      myLifetime = lifetime;
      myLogger = logger;
    }

    public static async Task<ChromiumConnectedPage> CreateAsync(
      PageInfo pageInfo,
      ChromiumClientFactory clientFactory,
      IProtocolClient browserClient,
      Lifetime lifetime)
    {
      var logger = Logger.GetLogger<ChromiumConnectedPage>().GetSublogger($"PageID: {pageInfo.PageId}");

      var client = await clientFactory.CreatePageClientAsync(browserClient, pageInfo.PageId).ConfigureAwait(false);
      // The splash is resolved before the page object exists, so runtime lookup only ever starts
      // against the real application page.
      await ResolveSplashIfNeeded(pageInfo, client, logger.GetSublogger(nameof(ResolveSplashIfNeeded)), lifetime).ConfigureAwait(false);
      var connectedPage = new ChromiumConnectedPage(pageInfo.PageId, client, browserClient, lifetime, logger);
      await connectedPage.InitializeRdAsync().ConfigureAwait(false);
      // The page client lives exactly as long as the lifetime passed in.
      lifetime.OnTermination(() => client.Dispose());

      // Starting from empty collections means the first lookup pass reports every runtime it finds
      // as added.
      connectedPage.ClearRuntimes();
      connectedPage.StartRuntimeLookup(lifetime);
      return connectedPage;
    }

    protected override async Task<RdConnectedPage> CreateRd()
    {
      var rdPage = await base.CreateRd().ConfigureAwait(false);
      
      // The browser-level client reports destruction of every target, so events are filtered down
      // to this page's id.
      myBrowserClient.SubscribeAsync<Target.TargetDestroyed>(async destroyed =>
      {
        if (destroyed.TargetId.Value == PageId)
        {
          ClearRuntimes();
          OnDestroy?.Invoke(0);
        }
      });

      PageClient.SubscribeAsync<Page.FrameNavigated>(
        myLifetime,
        async navigated =>
        {
          // Only top-level frames have no parent id, so iframe navigations leave the runtimes
          // alone; clearing lets the lookup loop rediscover runtimes in the new document.
          if (string.IsNullOrEmpty(navigated.Frame.ParentId?.Value))
          {
            myLogger.Info($"'frameNavigated' event occurred ({navigated.Type.Value}), performing runtimes cleanup and re-initialization");
            ClearRuntimes();
            OnNavigate?.Invoke(navigated.Frame.Url);
          }
        });
      
      return rdPage;
    }

    /// <summary>
    /// Retries every 1000 ms on any exception or a false result, with no attempt limit; only
    /// cancellation of the token passed to ExecuteAsync ends it without success.
    /// </summary>
    private static readonly AsyncRetryPolicy<bool> ourPageProbingRetryPolicy =
      Policy.Handle<Exception>().OrResult<bool>(result => result is false).WaitAndRetryForeverAsync(_ => TimeSpan.FromMilliseconds(1000));

    private static async Task ResolveSplashIfNeeded(PageInfo pageInfo, IScopedProtocolClient client, ILogger logger, Lifetime lifetime)
    {
      var pageUrlRawValue = pageInfo.Url.Value;
      if (SplashScreenPageManager.IsSplashUrl(pageUrlRawValue))
      {
        logger.Info($"Provided page '{pageInfo.PageId}' with URL '{pageUrlRawValue}' is considered as a splash screen URL. Resolving real URL...");
        // A URL recognised as a splash but not parseable is treated as fatal rather than used
        // as-is.
        if (!SplashScreenPageManager.TryExtractSplash(pageUrlRawValue, out var splash))
          throw new WasmMonoSplashResolutionFailedException(pageUrlRawValue);
        
        // Because the policy retries until success, a false here comes from the catch in
        // WaitPageReadiness, for example when the lifetime cancels probing.
        if (!await WaitPageReadiness(splash.RealUrl, logger, lifetime).ConfigureAwait(false))
          throw new WasmMonoPageFailedToLoadException(splash.RealUrl, "Page still unaccessible");
        
        logger.Info($"Splash resolved: '{splash.RealUrl}'. Navigating...");

        // The subscription is made before navigating so the Paused event cannot slip past between
        // the navigate command and the await; the first Debugger.Paused after navigation is taken
        // as the page being ready.
        var completion = new TaskCompletionSource();
        client.SubscribeOnceAsync<ChromeProtocol.Domains.Debugger.Paused>(async _ => completion.SetResult());
        await client.SendCommandAsync(Page.Navigate(splash.RealUrl.ToString())).ConfigureAwait(false);
        await completion.Task.ConfigureAwait(false);
        logger.Info("Page is ready.");
      }
      else
      {
        logger.Info($"Provided page '{pageInfo.PageId}' is not considered as a splash screen URL.");
      }
    }
    
    private static async Task<bool> WaitPageReadiness(Uri url, ILogger logger, Lifetime lifetime)
    {
      logger.Info($"Started awaiting for page readiness: {url}");
      using var client = new HttpClient();

      try
      {
        var isReady = await ourPageProbingRetryPolicy.ExecuteAsync(async token =>
        {
          logger.Info($"Checking {url}...");
          try
          {
            // Readiness means only that the host's TCP port accepts a connection; no HTTP request
            // is made.
            return await CheckTcpConnectionAsync(url.Host, url.Port, logger, token).ConfigureAwait(false);
          }
          catch (Exception ex)
          {
            logger.Warn($"Exception while making a request: {ex}");
            // Rethrowing hands the exception to the retry policy, which waits a second and tries
            // again.
            throw;
          }
        }, lifetime).ConfigureAwait(false);

        if (isReady)
          logger.Info("Page request returned success result, page is ready");
        else
          logger.Warn("Page request returned non-successful result, page is failed to become ready");

        return isReady;
      }
      catch (Exception ex)
      {
        logger.Error(ex, "Failed while making final request");
        return false;
      }
    }
    
    /// <summary>
    /// Refused or unreachable endpoints (SocketException) yield false so the policy retries; any
    /// other exception, including cancellation from the token, is logged and rethrown.
    /// </summary>
    private static async Task<bool> CheckTcpConnectionAsync(
      string host,
      int port,
      ILogger logger,
      CancellationToken token = default)
    {
      try
      {
        logger.Info($"Trying to connect to the TCP endpoint {host}:{port}....");
        using var client = new TcpClient();
        await client.ConnectAsync(host, port, token).ConfigureAwait(false);
        logger.Info($"Connection status: {client.Connected}");
        return client.Connected;
      }
      catch (SocketException)
      {
        logger.Info("Connection failed");
        return false;
      }
      catch (Exception e)
      {
        logger.Error(e, $"An error occurred while checking TCP connection to {host}:{port}");
        throw;
      }
    }

    /// <summary>
    /// Fire-and-forget: the task ends when the lifetime terminates, since Task.Delay with the
    /// lifetime token throws on cancellation.
    /// </summary>
    private void StartRuntimeLookup(Lifetime lifetime)
    {
      myLogger.Info("Starting runtime lookup loop");
      Task.Run(
          async () =>
          {
            while (lifetime.IsAlive)
            {
              await Task.Delay(1000, lifetime).ConfigureAwait(false);

              var presentRuntimes = await CollectPresentRuntimesAsync(lifetime).ConfigureAwait(false);

              // The set differences rely on MonoRuntimeInfo equality; e.g. available {A, B} and
              // present {B, C} give removed [A] and added [C], with removals applied before
              // additions.
              var addedRuntimes = presentRuntimes.Except(AvailableMonoRuntimes).ToList();
              var removedRuntimes = AvailableMonoRuntimes.Except(presentRuntimes).ToList();

              if (removedRuntimes.Count > 0) RemoveRuntimes(removedRuntimes);
              if (addedRuntimes.Count > 0) AddRuntimes(addedRuntimes);
            }
          },
          lifetime)
       ;
    }

    private async Task<IReadOnlyCollection<MonoRuntimeInfo>> CollectPresentRuntimesAsync(Lifetime lifetime)
    {
      var methodLogger = myLogger.GetSublogger(nameof(CollectPresentRuntimesAsync));

      // Both requests start when the array is built; a result counts only if it is non-empty, and
      // a null outcome falls back to an empty collection, which makes the loop remove every known
      // runtime.
      var result = await TaskUtil.GetFirstOrDefaultResultAsync(
        new[] { RequestUnified(), RequestDedicated() },
        lifetime,
        runtimes => runtimes.Any()).ConfigureAwait(false)

      ;
      
      methodLogger.Info($"Final collected runtimes: {string.Join(", ", result ?? Array.Empty<MonoRuntimeInfo>())}");
      return result ?? Array.Empty<MonoRuntimeInfo>();
      
      async Task<IReadOnlyCollection<MonoRuntimeInfo>> RequestUnified()
      {
        try
        {
          // A single unified runtime is represented by runtime id -1.
          const string expression = "MONO.mono_wasm_runtime_is_ready";
          var requestResult = await EvaluateAsync(expression).ConfigureAwait(false);
          // Only whether the value is present matters; an exception, undefined or null result
          // means no unified runtime yet.
          if (TryExtractNotNullValue(requestResult, out _))
          {
            methodLogger.Info("Found unified runtime");
            return new[]
            {
              await MonoRuntimeInfo.CreateAsync(-1).ConfigureAwait(false)
            };
          }

          return Array.Empty<MonoRuntimeInfo>();
        }
        catch (Exception ex)
        {
          methodLogger.Error(ex);
          return Array.Empty<MonoRuntimeInfo>();
        }
      }

      async Task<IReadOnlyCollection<MonoRuntimeInfo>> RequestDedicated()
      {
        return await GetRuntimesIdsAsync(PageClient).ConfigureAwait(false);
      }

      async Task<Runtime.EvaluateRequestResult> EvaluateAsync(string expression)
      {
        // returnByValue makes the result's Value carry the evaluated value itself rather than only
        // a remote object reference.
        var requestResult = await PageClient.SendCommandAsync(Runtime.Evaluate(expression,
          returnByValue: true)).ConfigureAwait(false);
        return requestResult;
      }

      async Task<MonoRuntimeInfo> CollectDedicatedAsync(JToken runtimeIdToken)
      {
        var runtimeId = int.Parse(runtimeIdToken.Value<string>() ?? throw new ArgumentException("Not a string", nameof(runtimeIdToken)));
        methodLogger.Info($"Found dedicated runtime {runtimeId}");
        return await MonoRuntimeInfo.CreateAsync(runtimeId).ConfigureAwait(false);
      }

      bool TryExtractNotNullValue(Runtime.EvaluateRequestResult requestResult, out JToken? result)
      {
        result = null;
        var exceptionDetails = requestResult.ExceptionDetails;

        if (exceptionDetails is { })
        {
          methodLogger.Warn($"Error while enumerating runtimes: {exceptionDetails}");
          return false;
        }

        var remoteObject = requestResult.Result;
        // Protocol results report a JavaScript null as type "object" with subtype "null", so both
        // that and "undefined" count as missing.
        if (remoteObject.Type == "undefined" || remoteObject.Type == "object" && remoteObject.Subtype == "null")
          return false;

        result = remoteObject.Value;
        return true;
      }
    }

    private void AddRuntimes(IReadOnlyCollection<MonoRuntimeInfo> runtimes)
    {
      // Callers pass only runtimes not already in AvailableMonoRuntimes, as computed by the Except
      // in the lookup loop.
      AvailableMonoRuntimes.AddRange(runtimes);
    }

    private void RemoveRuntimes(IReadOnlyCollection<MonoRuntimeInfo> runtimes)
    {
      foreach (var runtime in runtimes)
        RemoveRuntimes(runtime);
    }
    
    /// <summary>
    /// A runtime leaving the page also tears down the connected runtime with the same RuntimeId,
    /// notifying it before it is removed.
    /// </summary>
    private void RemoveRuntimes(MonoRuntimeInfo runtime)
    {
      AvailableMonoRuntimes.Remove(runtime);

      var monoRuntime = ConnectedMonoRuntimes.FirstOrDefault(r => r.RuntimeId == runtime.RuntimeId);
      if (monoRuntime is { })
      {
        monoRuntime.OnDestroy?.Invoke(0);
        ConnectedMonoRuntimes.Remove(monoRuntime);
      }
    }

    /// <summary>
    /// Connected runtimes are notified through OnDestroy before the collection is cleared, so every
    /// runtime connected at that moment gets the notification.
    /// </summary>
    private void ClearRuntimes()
    {
      myLogger.Info("Clearing available runtimes...");
      AvailableMonoRuntimes.Clear();

      myLogger.Info("Started notyfing about connected runtimes shotdown...");
      foreach (var runtime in ConnectedMonoRuntimes)
      {
        myLogger.Info($"{runtime} notified");
        runtime.OnDestroy?.Invoke(0);
      }
      
      myLogger.Info("Clearing connected runtimes...");
      ConnectedMonoRuntimes.Clear();
    }
  }
}
