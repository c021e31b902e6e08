/*
 * Runs the browser hub job steps against a BrowserHubSession tied to a test lifetime. Each test
 * attaches to the session's browser with a no-op log callback and checks one step's result. The
 * worker-server and packet tests call Runtimes first, as the runtimes step does after attaching.
 */
using System.Linq;
using Host.Jobs;
using JetBrains.Lifetimes;

namespace JetBrains.Debugger.BrowserHub.Tests;

public class BrowserHubJobsTests
{
  [Fact]
  public void Attach_lists_the_browser_pages_and_a_profile_without_port_file_fails()
  {
    using var definition = new LifetimeDefinition();
    using var session = new BrowserHubSession(definition.Lifetime);
    var browser = session.Attach(_ => { });
    // The titles are sorted, so the order in which the browser lists its pages does not matter.
    Assert.Equal(new[] { BrowserHubSession.PlainTitle, BrowserHubSession.RuntimeTitle }, session.PageTitles(browser).OrderBy(t => t));
    // Attaching to a profile without a DevToolsActivePort file yields an error text naming that
    // file.
    Assert.Contains("DevToolsActivePort", BrowserHubJob.AttachWithoutPortFile(session, _ => { }));
  }

  [Fact]
  public void Runtimes_are_found_only_on_the_runtime_page_and_pages_and_browser_close()
  {
    using var definition = new LifetimeDefinition();
    using var session = new BrowserHubSession(definition.Lifetime);
    var browser = session.Attach(_ => { });
    Assert.Equal((0, 1), BrowserHubJob.Runtimes(session, browser, _ => { }));
    Assert.True(BrowserHubJob.Close(session, browser, _ => { }));
  }

  [Fact]
  public void Worker_server_refuses_a_runtime_the_page_does_not_have()
  {
    using var definition = new LifetimeDefinition();
    using var session = new BrowserHubSession(definition.Lifetime);
    var browser = session.Attach(_ => { });
    BrowserHubJob.Runtimes(session, browser, _ => { });
    // The error text names runtime '7', an id the attached page does not have.
    Assert.Contains("Runtime '7' is not available", BrowserHubJob.WorkerServer(session, browser, _ => { }));
  }

  [Fact]
  public void A_debugger_command_reaches_the_page_and_its_reply_comes_back_with_the_version_patched()
  {
    using var definition = new LifetimeDefinition();
    using var session = new BrowserHubSession(definition.Lifetime);
    var browser = session.Attach(_ => { });
    BrowserHubJob.Runtimes(session, browser, _ => { });
    // The reply text ends with "(wasm-mini) 2.61". The " (wasm-mini)" part is the patched version;
    // it does not come from the page.
    Assert.Equal("test page agent (wasm-mini) 2.61", BrowserHubJob.Packets(session, browser, _ => { }));
  }
}
