/*
 * Connects backend logging to the protocol root. It listens to every log event for the given
 * lifetime and forwards any exception as rendered text through the root's BackendException signal.
 * It keeps the enabled trace categories in step with the root's EnabledLogCategories. Log files
 * and file masks are added to the root's collections through the shell locks.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Threading;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.ShellScope;

[UsedImplicitly]
public class BackendLogsCollector : global::DPA.Core.Util.ILogsCollector, ILogEventListener
{
  [NotNull] private readonly IDpaProtocolRoot myRoot;
  private readonly IShellLocks myLocks;

  public BackendLogsCollector([NotNull] IDpaProtocolRoot root, IShellLocks locks, Lifetime lifetime)
  {
    myRoot = root ?? throw new ArgumentNullException(nameof(root));
    myLocks = locks;
    
    // Registration is bound to the lifetime, so exception forwarding stops when the lifetime ends.
    LogManager.Instance.AddOmnipresentLogger(
      lifetime,
      this);
    
    myRoot.EnabledLogCategories.View(lifetime, (lt, categories) =>
    {
      ourLogger.Verbose($"EnabledLogCategories: {string.Join(", ", categories)}");
      // Categories are enabled for lt, which ends when the category set changes, so each new set
      // replaces the previous one.
      Application.Logging.Scenarios.LogTraceCategoriesUtil.EnableTraceCategories(lt, categories);
    });
  }

  private static readonly ILogger ourLogger = Logger.GetLogger<BackendLogsCollector>();

  public void RegisterLogFile(FileSystemPath file)
  {
    // The add goes through ExecuteOrQueue instead of touching the protocol collection directly
    // from the caller.
    myLocks.ExecuteOrQueue("RegisterLogFile",
      () => myRoot.LogFiles.Add(file));
  }

  public void RegisterLogFilesByMask(global::DPA.Core.Util.FilesByMask filesByMask)
  {
    myLocks.ExecuteOrQueue("RegisterLogFile",
      () => myRoot.LogFilesByMask.Add(filesByMask));
  }

  public void OnLogEvent(LogEvent logEvent)
  {
    // Only events carrying an exception are forwarded. Plain messages are ignored.
    if (logEvent.Exception != null)
      myRoot.BackendException.Fire(logEvent.Exception.RenderException());
  }
}
