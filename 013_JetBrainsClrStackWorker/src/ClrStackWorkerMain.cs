/*
 * Collects managed stack traces of another process, either once from the command line or
 * repeatedly as a worker driven over an Rd protocol connection. Main first tries to map the
 * command line to WorkerOptions and then to ExecuteOptions, and runs the first that maps. One-shot
 * runs hand their result to a binary file, a text file or the console, in that order of
 * preference. Worker runs build a ClrStackWorker whose lifetime bounds every collection request
 * and ends on a Close signal, parent death or an unhandled exception. RunProcessHelper decides
 * whether a 32-bit helper is needed and keeps the target suspended around it.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.ClrStackWorker;
using JetBrains.Serialization;
using JetBrains.Threading;
using JetBrains.UI.Interop;
using JetBrains.Util;
using JetBrains.Util.Collections;
using JetBrains.Util.CommandLineMapper;
using JetBrains.Util.CommandLineMapper.Attributes;
using JetBrains.Util.CommandLineMapper.Impl;
using JetBrains.Util.DataFlow.Concurrency;
using JetBrains.Util.Logging;
using JetBrains.Util.Memory;
using ProcessWatchdog = JetBrains.Diagnostics.ProcessWatchdog;

namespace JetBrains.ClrStack.Worker;

public static class ClrStackWorkerMain
{
  public static int Main()
  {
    ModeInitializer.Init(true);
    
    // RunInCurrentStackframe later runs the worker's dispatcher on this same thread, so the raised
    // priority also applies to protocol dispatch.
    Thread.CurrentThread.Priority = ThreadPriority.Highest;

    var cliParser = CLI.Parser.Universal(Environment.CommandLine, settings => settings.TreatUndefinedKeyAsIs());
    var workerMapper = CLI.Mapper.Default<WorkerOptions>(cliParser);
    // Worker options are tried first, so a command line that maps to both types starts the worker.
    var workerOptions = TryGetOptions(cliParser, workerMapper);
    if (workerOptions != null) return StartWorker(workerOptions);
    
    var executeMapper = CLI.Mapper.Default<ExecuteOptions>(cliParser);
    var executionOptions = TryGetOptions(cliParser, executeMapper);
    if (executionOptions != null) return DumpStackTraces(executionOptions);

    // Neither option type could be mapped, so help for both modes is printed and the exit code is
    // 1.
    Console.Error.WriteLine(workerMapper.HelpGenerator.GenerateHelp());
    Console.Error.WriteLine(executeMapper.HelpGenerator.GenerateHelp());
    return 1;
  }

  /// <summary>
  /// Any exception thrown by Map is swallowed and reported as null, which makes this a test of
  /// whether the command line fits T.
  /// </summary>
  private static T? TryGetOptions<T>(ICommandLineParser parser, ICommandLineMapper<T> mapper) where T : class
  {
    try
    {
      return mapper.Map(parser);
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// Exit codes are 0 on success and 3 when the result carries an error message, except on the
  /// serialized path, which returns 0 even for an error result.
  /// </summary>
  private static int DumpStackTraces(ExecuteOptions executionOptions)
  {
    var result = StackTracesCollector.CollectStackTracesSync(Lifetime.Eternal, executionOptions, false);
    var serializeTo = FileSystemPath.TryParse(Environment.GetEnvironmentVariable(RunProcessHelper.SerializeToBytesToEnvVar));
    // The binary path is taken only if the variable names a file that already exists; otherwise
    // the text output rules below apply.
    if (serializeTo.IsValidAndExistFile())
    {
      return SerializeStackTracesTo(serializeTo, result);
    }
    var outputTo = executionOptions.SaveTo;
    if (!outputTo.IsNullOrEmpty() && outputTo.IsValidOnCurrentOS && outputTo.IsAbsolute)
    {
      // SaveTo is specified explicitly in ExecuteOptions
      outputTo.Delete();
      return WriteStackTracesToFile(outputTo, result);
    }

    return PrintStackTraces(result);
  }

  private static int SerializeStackTracesTo(FileSystemPath serializeTo, CollectStackTracesResult result)
  {
    // The thread-local buffer is disposed at the end of the method, so its Count bytes are copied
    // into an exact-size array before writing.
    using var bufferCookie = UnsafeWriter.NewThreadLocalWriter();
    CollectStackTracesResult.Write(new SerializationCtx(new Serializers()), bufferCookie.Writer, result);

    var bytes = new byte[bufferCookie.Count];
    bufferCookie.CopyTo(bytes, 0);
    serializeTo.WriteAllBytes(bytes);

    return 0;
  }
  
  private static int WriteStackTracesToFile(FileSystemPath serializeTo, CollectStackTracesResult result)
  {
    // An error message is written to the file as well, and the exit code then becomes 3.
    var isValid = BuildString(result, out var stringRepresentation);
    serializeTo.WriteAllText(stringRepresentation);
    return isValid ? 0 : 3;
  }
  
  private static int PrintStackTraces(CollectStackTracesResult result)
  {
    var isValid = BuildString(result, out var stringRepresentation);
    // Successful output goes to stdout and error messages go to stderr.
    if (isValid)
      Console.WriteLine(stringRepresentation);
    else
      Console.Error.WriteLine(stringRepresentation);

    return isValid ? 0 : 3;
  }

  /// <summary>
  /// Returns false with the error message as the text when ErrorMessage is set. Otherwise it writes
  /// a line of counts, then for each thread a header followed by tab-indented frames; thread 5 with
  /// two frames gives "Thread #5:" and two "\tat ..." lines.
  /// </summary>
  private static bool BuildString(CollectStackTracesResult model, out string result)
  {
    if (model.ErrorMessage is { } errorMessage)
    {
      result = errorMessage;
      return false;
    }

    var stringBuilder = new StringBuilder();
    stringBuilder.AppendLine(
      $"Number of threads without frames: {model.NumberOfThreadsWithoutFrames}, " +
      $"Number of well known threads: {model.NumberOrWellKnownThreads}, " +
      $"Number of threads with damaged frame pointer: {model.NumberOfThreadsWithDamagedFramePointers}");
    foreach (var thread in model.Threads)
    {
      stringBuilder.AppendLine($"Thread #{thread.Id}:");
      foreach (var frame in thread.Frames)
      {
        stringBuilder.AppendLine($"\tat {frame}");
      }
    }

    result = stringBuilder.ToString();
    return true;
  }

  private static int StartWorker(WorkerOptions options)
  {
    // Without this variable the worker exits with code 1 before any logging is set up.
    var workerDir = Environment.GetEnvironmentVariable("CLR_STACK_WORKER_LOG_DIR");
    if (workerDir == null)
    {
      Console.Error.WriteLine($"Environment variable CLR_STACK_WORKER_LOG_DIR is not set");
      return 1;
    }

    // The log file name joins a millisecond timestamp with the process id, so concurrent workers
    // get separate files.
    var logPath =
      FileSystemPath.TryParse(workerDir) / $"{DateTime.Now:yyyy-MM-dd_HH-mm-ss.fff}_{Process.GetCurrentProcess().Id}.log";
    Logger.AttachRootListener(Lifetime.Eternal, new FileLogEventListener(logPath, true,
      new FileLogEventListener.Rolling(10 * 1024 * 1024, 10)), LoggingLevel.INFO);
    LogManager.Instance.Initialize(logPath, default, LogManager.InitFileSystemWatcher.Async);
    RunProtocol(options, Logger.GetLogger(typeof(ClrStackWorker)));
    return 0;
  }

  private static void RunProtocol(WorkerOptions options, ILogger logger)
  {
    var globalLifetime = Lifetime.Eternal;
    SingleThreadScheduler.RunInCurrentStackframe(globalLifetime, "Worker Dispatcher Thread", dispatcher =>
    {
      // Connects as a client to the given port on the loopback address; the protocol uses the same
      // dispatcher as its scheduler.
      var serverSocket = new SocketWire.Client(globalLifetime, dispatcher, new IPEndPoint(IPAddress.Loopback, options.Port));
      var protocol = new Protocol("Protocol", new Serializers(), new Identities(IdKind.Client), dispatcher, serverSocket, globalLifetime);
      logger.Verbose("Protocol is created. Run worker");
      ClrStackWorker.Run(protocol, options, logger);
    });
  }
}

/// <summary>
/// Serves stack-trace requests over the protocol. myTasksLifetimeDef bounds all requests:
/// terminating it rejects new calls and cancels running ones through the intersected lifetime.
/// </summary>
public class ClrStackWorker
{
  private readonly WorkerOptions myWorkerOptions;
  private readonly ILogger myLogger;
  private readonly LifetimeDefinition myTasksLifetimeDef;

  private Lifetime Lifetime => myTasksLifetimeDef.Lifetime;

  private ClrStackWorker(
    WorkerOptions workerOptions,
    ILogger logger)
  {
    myWorkerOptions = workerOptions;
    myLogger = logger;
    myTasksLifetimeDef = Lifetime.Define();
    myTasksLifetimeDef.TerminationTimeoutKind = LifetimeTerminationTimeoutKind.Long;
  }

  public static void Run(IProtocol protocol, WorkerOptions workerOptions, ILogger logger)
  {
    var worker = new ClrStackWorker(workerOptions, logger);
    // The request handler and the Close subscription are registered before the parent-process
    // watchdog starts.
    worker.SetupModel(protocol);
    worker.SetupWatchdog();
  }

  private void SetupModel(IProtocol protocol)
  {
    var collectStackTraces = new ClrStackWorkerModel(protocol.Lifetime, protocol);
    
    // The counter is bumped after every request, and ViewLatestAsync cancels the previous delay on
    // each change. The aggressive GC therefore runs one second after the latest request; calls
    // ending at t=0 and t=0.5 give a single GC near t=1.5.
    var property = new MutableConcurrentProperty<long>(0);
    property.ViewLatestAsync(protocol.Lifetime, protocol.Scheduler.AsTaskScheduler(), async (valueLifetime, _) =>
    {
      await Task.Delay(1.Seconds(), valueLifetime);
      MemoryUtil.CollectGarbageAggressively();
    }).NoAwait();
    collectStackTraces.CollectStackTraces.SetSync((collectStackTracesLifetime, collectStackTracesArgs) =>
    {
      // Marks the call as executing in the worker lifetime, so termination waits for it and
      // ExecutingCount includes it. Once the lifetime is terminating, the call fails with
      // OperationCanceledException.
      using var executeIfAlive = Lifetime.UsingExecuteIfAlive();
      if (!executeIfAlive.Succeed)
        throw new OperationCanceledException(Lifetime);

      // Collection stops when either the caller cancels the call or the worker lifetime ends.
      var linkedLifetime = collectStackTracesLifetime.Intersect(Lifetime);
      // FromArgs leaves SaveTo unset, so requests from the protocol never carry a save path.
      var executeOptions = ExecuteOptions.FromArgs(collectStackTracesArgs);
      
      var stopwatch = LocalStopwatch.StartNew();
      myLogger.Info($"Collect stack traces for: {executeOptions}");
      try
      {
        var result = StackTracesCollector.CollectStackTracesSync(linkedLifetime, executeOptions, true);
        if (result.ErrorMessage != null)
        {
          // Failed collections are returned to the caller rather than thrown; only the log level
          // differs between a timeout and other errors.
          if (result.ErrorMessage == "Timeout")
          {
            myLogger.Warn($"Failed to collect stack dumps for {executeOptions.Pid} in {executeOptions.TimeoutMs} ms.");
          }
          else
          {
            myLogger.Error(
              $"Failed to collect stack dumps for {executeOptions.Pid}. Error: ${@result.ErrorMessage}");
          }
        }
        else
        {
          myLogger.Info(
            $"Stack trace collction finished in {stopwatch.ElapsedMilliseconds} ms. " +
            $"{@result.Threads.Count} potentially useful threads, " +
            $"{@result.NumberOfThreadsWithDamagedFramePointers} threads with damaged frame pointer, " +
            $"{@result.NumberOfThreadsWithoutFrames} threads without frames, " +
            $"{@result.NumberOrWellKnownThreads} well known threads");
        }

        return @result;
      } catch (Exception ex)
      {
        // If the call was cancelled, a cancellation is thrown here instead of logging the
        // exception as an error.
        collectStackTracesLifetime.ThrowIfNotAlive();
        myLogger.Error(ex, "Failed to collect stack traces");
        throw;
      }
      finally
      {
        // Runs on success, error and cancellation alike, so each finished request reschedules the
        // delayed GC.
        property.Update(x => x + 1);
      }
    });

    // A Close signal from the client exits the process; the subscription ends with the worker
    // lifetime.
    collectStackTraces.Close.Advise(Lifetime, _ => ShutdownProcess());

    myLogger.Info("Subscriptions are ready.");
  }

  private void SetupWatchdog()
  {
    // When ParentPid is no longer alive, the watchdog calls KillCurrentProcess, which shuts the
    // process down.
    var options = new ProcessWatchdog.Options(myWorkerOptions.ParentPid, Lifetime)
    {
      KillCurrentProcess = () =>
      {
        myLogger.Info("Parent process is not alive. Prepare to kill current this process.");
        ShutdownProcess();
      },
    };
    ProcessWatchdog.StartWatchdogForPid(options);

    // An unhandled exception is logged and ends the worker lifetime, but the process is not exited
    // here.
    AppDomain.CurrentDomain.UnhandledException += (_, e) =>
    {
      myLogger.Error((Exception) e.ExceptionObject);
      TerminateLifetime();
    };
  }

  private void ShutdownProcess()
  {
    TerminateLifetime();
    // if Not executing then exit code 0 else 1. Because of awaiting in `collectStackTraces.CollectStackTraces`
    Environment.Exit(myTasksLifetimeDef.ExecutingCount == 0 ? 0 : 1);
  }

  private void TerminateLifetime()
  {
    myLogger.Info("Terminate myTasksLifetimeDef");
    myTasksLifetimeDef.Terminate();
    // Spins until termination has fully completed, so callers see no request still running in the
    // worker lifetime.
    SpinWait.SpinUntil(() => myTasksLifetimeDef.Status == LifetimeStatus.Terminated);
    myLogger.Info("myTasksLifetimeDef terminated");
  }
}

/// <summary>
/// Options for a one-shot run; the attributes drive both command-line mapping and the generated
/// help.
/// </summary>
[AppName("JetBrains.ClrStack.Worker")]
public record ExecuteOptions
{
  [IntOption("pid", IsRequired = true, HelpText = "Process ID")]
  public int Pid { get; init; }
  
  [BoolOption("suspend", IsRequired = false, HelpText = "Suspend the process before collecting the stack trace")]
  public bool Suspend { get; init; }

  [IntOption("timeout", IsRequired = false, HelpText = "Timeout in milliseconds", DefaultValue = null)]
  public int? TimeoutMs { get; init; }

  [BoolOption("createSnapshotAndAttach", IsRequired = false, HelpText = "Use CreateSnapshotAndAttach api (windows only)")]
  public bool CreateSnapshotAndAttach { get; init; }

  [PathOption("save-to", IsRequired = false, HelpText = "Save the stack traces to the file")]
  public FileSystemPath? SaveTo { get; init; }

  /// <summary>
  /// Renders the options back in command-line form; Pid=42, Suspend and TimeoutMs=5000 give
  /// "--pid=42 --suspend --timeout=5000".
  /// </summary>
  public override string ToString()
  {
    var sb = new StringBuilder();
    sb.Append($"--pid={Pid}");
    if (Suspend)
      sb.Append(" --suspend");
    if (TimeoutMs is { } timeoutMs)
      sb.Append($" --timeout={timeoutMs}");
    if (CreateSnapshotAndAttach)
      sb.Append(" --createSnapshotAndAttach");
    if (SaveTo is { } saveTo)
      sb.Append($" --save-to={saveTo.FileAccessPath}");
    return sb.ToString();
  }

  public static ExecuteOptions FromArgs(CollectStackTracesArgs args) => new()
  {
    Pid = args.Pid,
    Suspend = args.Suspend,
    TimeoutMs = args.TimeoutMS,
    CreateSnapshotAndAttach = args.CreateSnapshotAndAttach
  };
}

public static partial class RunProcessHelper
{
  public const string SerializeToBytesToEnvVar = "CHILD_PROCESS_SERIALIZE_TO_BYTES_TO";

  /// <summary>
  /// True only on 64-bit Windows, from a 64-bit process, when the target runs under WOW64.
  /// </summary>
  public static unsafe bool ShouldRun32BitProcess(int pid)
  {
    if (PlatformUtil.IsRunningUnderWindows && Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
    {
      var process = Process.GetProcessById(pid).Handle;
      if (Kernel32Dll.Helpers.IsWow64Process_CompatibleUsageWithArm64(process.ToPointer()))
      {
        return true;
      }
    }

    return false;
  }
  
  public static unsafe T ExecuteIn32BitProcessAndGetResult<T>(
    Lifetime outerLifetime,
    ExecuteOptions options,
    Func<UnsafeReader, T> deserialize)
  {
    // The target is suspended here and the helper receives Suspend=false, so it is not suspended a
    // second time; the finally block resumes it even if the run throws.
    var process = Process.GetProcessById(options.Pid).Handle;
    try
    {
      if (options.Suspend)
        NtDllDll.NtSuspendProcess(process.ToPointer()).AssertSucceeded("NtSuspendProcess failed:");

      return Run32BitProcessInternal(outerLifetime, options with{Suspend = false}, deserialize);
    }
    finally
    {
      if (options.Suspend)
        NtDllDll.NtResumeProcess(process.ToPointer()).AssertSucceeded("NtResumeProcess failed:");
    }
  }
}
