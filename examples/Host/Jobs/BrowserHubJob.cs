// Plays the IDE's part for the browser debugging hub (part 005): starts Debian's chromium headless on two local test pages,
// serves the hub's frontend model in this process, drives it as the frontend does, and plays a debugger worker.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Debugger.BrowserHub;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker;
using JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using Mono.Debugging.Soft.Packets;
using Mono.Debugging.Soft.Packets.Commands;

namespace Host.Jobs
{
  /// <summary>
  /// Each step returns a value that Run checks against what the two test pages are built to
  /// produce, so a step can log freely and still be judged by one expression.
  /// </summary>
  public class BrowserHubJob : IHostJob
  {
    public string Name => "browser-hub";

    public string Usage => ": attaches the browser hub to a headless chromium on local test pages, lists pages and runtimes, relays a debugger command";

    /// <summary>
    /// All steps share one session and one browser instance, and the order matters: Close ends the
    /// browser, so it comes after every step that uses pages. AttachWithoutPortFile needs no
    /// browser, so it can run last. Using &amp;= rather than &amp;&amp; runs and logs every step
    /// even after one fails.
    /// </summary>
    public int Run(string[] args)
    {
      using var definition = new LifetimeDefinition();
      // Disposal runs in reverse order. The session goes first, killing chromium and closing the
      // site, and only then does the lifetime end, taking the scheduler and wires with it.
      using var session = new BrowserHubSession(definition.Lifetime);
      var browser = session.Attach(Console.WriteLine);
      // Attach has already waited for both titles, so a count of exactly 2 also rules out any
      // extra pages.
      var ok = browser.AvailablePages.Count == 2;
      // The plain page has no runtime object, and the runtime page exposes one, hence (0, 1).
      ok &= Runtimes(session, browser, Console.WriteLine) == (0, 1);
      // Runtime 7 is never reported by the page, so the hub should refuse, and Call's failure text
      // starts with "refused".
      ok &= WorkerServer(session, browser, Console.WriteLine).StartsWith("refused");
      ok &= Packets(session, browser, Console.WriteLine).Contains("(wasm-mini)");
      ok &= Close(session, browser, Console.WriteLine);
      ok &= AttachWithoutPortFile(session, Console.WriteLine).Contains("DevToolsActivePort");
      Console.WriteLine(ok ? "all steps done" : "a step failed");
      return ok ? 0 : 1;
    }

    /// <summary>2. Runtimes of the plain page and of the runtime page, as the frontend sees them after attaching to each.</summary>
    public static (int plain, int runtime) Runtimes(BrowserHubSession session, RdBrowserInstance browser, Action<string> log)
    {
      // The summary ties the runtime counts to attaching to each page, so both pages are attached
      // before anything is counted.
      var plain = session.AttachToPage(browser, BrowserHubSession.PlainTitle);
      var runtime = session.AttachToPage(browser, BrowserHubSession.RuntimeTitle);
      BrowserHubSession.WaitFor(() => runtime.AvailableMonoRuntimes.Count > 0);
      // The extra 1.5 s after the first runtime appears lets any later report land before
      // counting, so a second runtime or one on the plain page would change the result instead of
      // being missed.
      Thread.Sleep(1500);
      log($"2. runtimes on '{BrowserHubSession.PlainTitle}': {plain.AvailableMonoRuntimes.Count}; on '{BrowserHubSession.RuntimeTitle}': " +
          string.Join(", ", runtime.AvailableMonoRuntimes.Select(r => $"{r.RuntimeId} (generation {r.Generation})")));
      return (plain.AvailableMonoRuntimes.Count, runtime.AvailableMonoRuntimes.Count);
    }

    /// <summary>3. A worker server's port; a worker on it asks to attach to a runtime the page doesn't have.</summary>
    public static string WorkerServer(BrowserHubSession session, RdBrowserInstance browser, Action<string> log)
    {
      var worker = session.StartWorker(log);
      var request = new RdRuntimeAttachRequest(browser.BrowserId, session.PageId(browser, BrowserHubSession.RuntimeTitle), 7, 0, new RdAppEnvironmentInfo(session.Folder + "/App.dll"));
      // Call returns null on any failure, timeout included. A null answer becomes the refusal
      // text, and a non-null runtime means the hub accepted the request.
      var answer = BrowserHubSession.Call(worker.AttachToRuntime, request, out var error) == null ? $"refused: {error}" : "attached";
      log($"3. attach to runtime 7: {answer}");
      return answer;
    }

    /// <summary>4. The worker attaches to the page's runtime and sends the VM version command through the hub; the reply is decoded.</summary>
    public static string Packets(BrowserHubSession session, RdBrowserInstance browser, Action<string> log)
    {
      var worker = session.StartWorker(log);
      var request = new RdRuntimeAttachRequest(browser.BrowserId, session.PageId(browser, BrowserHubSession.RuntimeTitle), -1, 0, new RdAppEnvironmentInfo(session.Folder + "/App.dll"));
      var runtime = BrowserHubSession.Call(worker.AttachToRuntime, request, out var error) ?? throw new InvalidOperationException(error);
      // Request id 42 is echoed in the reply header, which step 4's log prints.
      var command = new CommandPacket(42, CommandSet.VirtualMachine, (byte) CmdVirtualMachine.Version, PackedPayload.Empty);
      var replyBytes = BrowserHubSession.Call(runtime.SendRuntimeCommand, command.ToBytes(), out error) ?? throw new InvalidOperationException(error);
      using var reader = new SoftPacketReader(new MemoryStream(replyBytes));
      // Tuple elements are evaluated left to right, so the reads follow the reply header's layout:
      // int32 length, int32 id, one flag byte, then a two-byte error code.
      var (length, id, flags, errorCode) = (reader.ReadInt32(), reader.ReadInt32(), reader.ReadByte(), reader.ReadBytes(2));
      // The body is read as the page's script writes it: a length-prefixed string, then two int32
      // values, read in interpolation order.
      var version = $"{reader.ReadString()} {reader.ReadInt32()}.{reader.ReadInt32()}";
      // The runtime page puts the call it received into its title. Waiting for that title shows
      // the command went through the hub into the page's script.
      BrowserHubSession.WaitFor(() => session.PageTitles(browser).Any(t => t.StartsWith("mono_wasm_send_dbg_command")));
      // The title text is HTML-decoded before printing, so entities it carries, such as around the
      // quoted args, show as plain characters.
      log($"4. the page ran: {WebUtility.HtmlDecode(session.PageTitles(browser).First(t => t.StartsWith("mono_wasm_send_dbg_command")))}");
      // The two error bytes are joined high byte first, e.g. 0x00 then 0x01 gives 1.
      log($"   reply ({length} bytes, id {id}, flags 0x{flags:x2}, error {errorCode[0] << 8 | errorCode[1]}): {version}");
      return version;
    }

    /// <summary>2. The plain page closed through ClosePage leaves the list; CloseBrowser ends the browser.</summary>
    public static bool Close(BrowserHubSession session, RdBrowserInstance browser, Action<string> log)
    {
      // The id is taken before closing, because once the page is gone the title lookup in PageId
      // would throw.
      var pageId = session.PageId(browser, BrowserHubSession.PlainTitle);
      BrowserHubSession.Call(browser.ClosePage, pageId, out _);
      // ClosePage's answer is discarded. What counts is that the page leaves AvailablePages within
      // WaitFor's 30 s.
      var closed = BrowserHubSession.WaitFor(() => browser.AvailablePages.All(p => p.PageId != pageId));
      log($"2. page closed: {closed}, pages left: {string.Join(", ", session.PageTitles(browser))}");
      BrowserHubSession.Call(browser.CloseBrowser, Unit.Instance, out _);
      // If the process is still running after 10 s, the step fails, and Dispose kills it.
      var exited = session.Browser.WaitForExit(10_000);
      log($"2. browser closed, its process exited: {exited}");
      return closed && exited;
    }

    /// <summary>1. A profile folder where no browser wrote its DevToolsActivePort file: the hub's error after its retries.</summary>
    public static string AttachWithoutPortFile(BrowserHubSession session, Action<string> log)
    {
      // A fresh temp folder has no DevToolsActivePort file, so the hub's attach must fail.
      var empty = Directory.CreateTempSubdirectory("no-browser-").FullName;
      var answer = BrowserHubSession.Call(session.Frontend.AttachToChrome, new RdChromeAttachRequest(empty), out var error) == null ? $"failed: {error}" : "attached";
      log($"1. attach to the profile {empty}: {answer}");
      return answer;
    }
  }

  /// <summary>A headless chromium on two local test pages, the hub served in this process and the frontend's model bound to it.</summary>
  public sealed class BrowserHubSession : IDisposable
  {
    public const string PlainTitle = "Plain page";
    public const string RuntimeTitle = "Runtime page";

    // The runtime page plays a .NET runtime's debugger agent for the version command only: it answers the version
    // string, major and minor in the protocol's big-endian form, and shows the call it got in its title.
    private const string RuntimePage = "<html><head><title>" + RuntimeTitle + "</title><script>" +
      "globalThis.MONO = { mono_wasm_runtime_is_ready: true, mono_wasm_send_dbg_command: (id, commandSet, command, args) => {" +
      " document.title = `mono_wasm_send_dbg_command(${id}, ${commandSet}, ${command}, '${args}')`;" +
      " const text = new TextEncoder().encode('test page agent'); const bytes = new Uint8Array(12 + text.length); const view = new DataView(bytes.buffer);" +
      " view.setInt32(0, text.length); bytes.set(text, 4); view.setInt32(4 + text.length, 2); view.setInt32(8 + text.length, 61);" +
      " return { value: btoa(String.fromCharCode(...bytes)) }; } };</script></head><body>runtime</body></html>";

    private readonly Lifetime myLifetime;
    /// <summary>
    /// Serves the two test pages to chromium from a thread-pool loop (Serve) until Dispose closes
    /// it.
    /// </summary>
    private readonly HttpListener mySite = new();
    /// <summary>
    /// A single thread that runs both protocols' wires; every model is created by work queued on
    /// it.
    /// </summary>
    private readonly IScheduler myScheduler;
    private readonly string mySiteUrl;

    /// <summary>
    /// The site is started before chromium so the browser's first URL can load. The temp folder
    /// doubles as chromium's profile, where the hub later looks for the port file.
    /// </summary>
    public BrowserHubSession(Lifetime lifetime)
    {
      myLifetime = lifetime;
      Folder = Directory.CreateTempSubdirectory("browser-hub-").FullName;
      var port = DebugMonoJob.FreePort();
      mySite.Prefixes.Add($"http://127.0.0.1:{port}/");
      mySite.Start();
      ThreadPool.QueueUserWorkItem(_ => Serve());

      // The CHROMIUM environment variable overrides the default binary path.
      var chromium = Environment.GetEnvironmentVariable("CHROMIUM") ?? "/usr/bin/chromium";
      // With --remote-debugging-port=0, chromium picks its own port and writes it into
      // DevToolsActivePort in the user data folder, which Attach waits for.
      Browser = Process.Start(new ProcessStartInfo(chromium,
        "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update " +
        $"--disable-sync --remote-debugging-port=0 --user-data-dir={Folder} http://127.0.0.1:{port}/plain")
        { RedirectStandardError = true, UseShellExecute = false })!;
      // Stderr is always drained so the redirected pipe cannot fill. It is echoed only when
      // CHROMIUM_LOG is set.
      Browser.ErrorDataReceived += (_, e) => { if (Environment.GetEnvironmentVariable("CHROMIUM_LOG") != null) Console.Error.WriteLine(e.Data); };
      Browser.BeginErrorReadLine();

      mySiteUrl = $"http://127.0.0.1:{port}";

      myScheduler = SingleThreadScheduler.RunOnSeparateThread(lifetime, "Browser hub protocol");
      var server = new SocketWire.Server(lifetime, myScheduler);
      // The hub side listens on the server wire's port, and the frontend side connects to it over
      // loopback. The two sides use different identity kinds.
      var hubProtocol = new Protocol("Browser hub", new Serializers(), new Identities(IdKind.Server), myScheduler, server, lifetime);
      var client = new SocketWire.Client(lifetime, myScheduler, new IPEndPoint(IPAddress.Loopback, server.Port));
      var frontendProtocol = new Protocol("Frontend", new Serializers(), new Identities(IdKind.Client), myScheduler, client, lifetime);
      FrontendToBrowserHubModel frontend = null!;
      // Both models are created on the scheduler's thread. The constructor polls until the closure
      // has set frontend, giving up after WaitFor's default 30 s.
      myScheduler.Queue(() =>
      {
        BrowserHubEntryPoint.Initialize(new FrontendToBrowserHubModel(lifetime, hubProtocol), lifetime);
        frontend = new FrontendToBrowserHubModel(lifetime, frontendProtocol);
      });
      WaitFor(() => frontend != null);
      Frontend = frontend;
    }

    public string Folder { get; }

    public Process Browser { get; }

    public FrontendToBrowserHubModel Frontend { get; }

    /// <summary>1. AttachToChrome on the browser's profile folder: the browser instance and its pages.</summary>
    public RdBrowserInstance Attach(Action<string> log)
    {
      var portFile = Path.Combine(Folder, "DevToolsActivePort");
      // Browser start-up gets up to 120 s rather than the default 30. The file's first line is the
      // debugging port used just below.
      WaitFor(() => File.Exists(portFile), 120);
      // Headless chromium starts with one page: the second is opened as a user would, through its HTTP endpoint.
      using (var http = new System.Net.Http.HttpClient())
        http.PutAsync($"http://127.0.0.1:{File.ReadAllLines(portFile)[0]}/json/new?{mySiteUrl}/runtime", null).Result.EnsureSuccessStatusCode();
      var browser = Call(Frontend.AttachToChrome, new RdChromeAttachRequest(Folder), out var error) ?? throw new InvalidOperationException(error);
      // Titles appear only after each page loads, so the wait is for both titles, not just two
      // entries.
      WaitFor(() => PageTitles(browser).Contains(PlainTitle) && PageTitles(browser).Contains(RuntimeTitle));
      log($"1. browser {browser.BrowserId}: " + string.Join("; ", browser.AvailablePages.Select(p => $"'{p.Title.Value}' {p.Url.Value}")));
      return browser;
    }

    /// <summary>
    /// Any failure surfaces as an exception carrying the hub's error text.
    /// </summary>
    public RdConnectedPage AttachToPage(RdBrowserInstance browser, string title) =>
      Call(browser.AttachToPage, PageId(browser, title), out var error) ?? throw new InvalidOperationException(error);

    /// <summary>
    /// First throws when no page has that title.
    /// </summary>
    public string PageId(RdBrowserInstance browser, string title) => browser.AvailablePages.First(p => p.Title.Value == title).PageId;

    public string[] PageTitles(RdBrowserInstance browser) => browser.AvailablePages.Select(p => p.Title.Value).ToArray();

    /// <summary>3. StartWorkerServer's port, and a worker's model connected to it on 127.0.0.1.</summary>
    public DebuggerWorkerToBrowserHubModel StartWorker(Action<string> log)
    {
      var port = Call(Frontend.StartWorkerServer, Unit.Instance, out var error);
      log($"3. worker server on port {port}");
      // Each call creates a new worker connection to the port the hub returned, on the same
      // scheduler and lifetime.
      var wire = new SocketWire.Client(myLifetime, myScheduler, new IPEndPoint(IPAddress.Loopback, port));
      var protocol = new Protocol("Debugger worker", new Serializers(), new Identities(IdKind.Client), myScheduler, wire, myLifetime);
      DebuggerWorkerToBrowserHubModel worker = null!;
      myScheduler.Queue(() => worker = new DebuggerWorkerToBrowserHubModel(myLifetime, protocol));
      WaitFor(() => worker != null);
      return worker;
    }

    /// <summary>Calls the endpoint from the frontend's side and waits; null and the error text when it fails.</summary>
    public static TRes Call<TReq, TRes>(IRdEndpoint<TReq, TRes> endpoint, TReq request, out string error)
    {
      error = null;
      try
      {
        // The endpoint is started as a call from the client side with an eternal lifetime, so only
        // the 60 s wait below bounds it.
        var task = ((RdCall<TReq, TRes>) endpoint).Start(Lifetime.Eternal, request).AsTask();
        if (task.Wait(TimeSpan.FromSeconds(60))) return task.Result;
        error = "no answer in 60 s";
        return default;
      }
      catch (AggregateException e)
      {
        // Wait wraps the call's failure in an AggregateException, and the inner message becomes
        // the error text.
        error = e.InnerException?.Message;
        return default;
      }
    }

    /// <summary>
    /// Polls every 100 ms, seconds × 10 times; e.g. 30 gives 300 tries, about 30 s plus the time
    /// spent in condition. It returns false on timeout and leaves the outcome to the caller.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, int seconds = 30)
    {
      for (var i = 0; i < seconds * 10; i++)
      {
        if (condition()) return true;
        Thread.Sleep(100);
      }
      return false;
    }

    private void Serve()
    {
      while (mySite.IsListening)
      {
        HttpListenerContext context;
        // GetContext blocks until a request arrives. When Dispose closes the listener, it throws,
        // and Serve returns.
        try { context = mySite.GetContext(); }
        catch (HttpListenerException) { return; }
        catch (ObjectDisposedException) { return; }
        // Only /runtime gets the runtime page; every other path, /plain included, gets the plain
        // page.
        var page = context.Request.Url!.AbsolutePath == "/runtime" ? RuntimePage : $"<html><head><title>{PlainTitle}</title></head><body>plain</body></html>";
        var bytes = Encoding.UTF8.GetBytes(page);
        context.Response.ContentType = "text/html";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
      }
    }

    public void Dispose()
    {
      // Kill(true) also ends chromium's child processes. Closing the site afterwards stops Serve.
      if (!Browser.HasExited) Browser.Kill(true);
      mySite.Close();
    }
  }
}
