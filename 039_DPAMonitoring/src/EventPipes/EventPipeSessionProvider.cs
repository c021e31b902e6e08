/*
 * Records an EventPipe trace from one process, chosen by pid, into a file for a fixed duration.
 * RunSessionAndCopyToFileAsync starts the session through a diagnostics client, then runs two
 * tasks side by side: one copies the session's event stream into the file, and the other waits out
 * the duration and then stops the session, which lets the copy end. The session and the file are
 * disposed when the caller's lifetime ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;
using Microsoft.Diagnostics.NETCore.Client;

namespace DPA.Monitoring.EventPipes;

internal sealed class EventPipeSessionProvider
{
  // ReSharper disable once MemberCanBePrivate.Global
  /// <summary>
  /// Configuration for <see cref="EventPipeSession" />
  /// </summary>
  /// <param name="Providers">Collection of <see cref="EventPipeProvider" /> to setup session with</param>
  /// <param name="RequestRundown">Enables the rundown events</param>
  /// <param name="CircularBufferSizeInMB">The size of the runtime's buffer for collecting events in MB</param>
  public record struct EventPipeSessionConfiguration(
    IReadOnlyCollection<EventPipeProvider> Providers,
    bool RequestRundown = false,
    int CircularBufferSizeInMB = 256
  );

  private static readonly ILogger ourLogger = Logger.GetLogger<EventPipeSessionProvider>();

  private readonly int myPid;
  private readonly DiagnosticsClient myClient;

  internal EventPipeSessionProvider(int pid)
  {
    myPid = pid;
    myClient = new DiagnosticsClient(pid);
  }

  internal Task RunSessionAndCopyToFileAsync(EventPipeSessionConfiguration configuration,
    Lifetime sessionLifetime, string filePath, TimeSpan duration)
  {
    ourLogger.Verbose($"{nameof(RunSessionAndCopyToFileAsync)} configuration:{configuration}");

    return sessionLifetime.ExecuteAsync(async () =>
    {
      var session =
        await myClient.StartEventPipeSessionAsync(configuration.Providers, configuration.RequestRundown,
          checked(configuration.CircularBufferSizeInMB), sessionLifetime.ToCancellationToken());

      // Tying the session to the lifetime disposes it when that lifetime terminates, including
      // after an early cancellation.
      sessionLifetime.AddDispose(session);

      ourLogger.Verbose("StartEventPipeSession done");

      var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
      sessionLifetime.AddDispose(fileStream);

      // The nested lifetime gives both tasks one shared cancellation token that ends with the
      // session lifetime.
      var taskLifetime = sessionLifetime.CreateNested()
        .With(ltd => ltd.Id = "taskLifetime")
        .Lifetime;

      var readEventStreamTask =
        taskLifetime.StartAttachedAsync(TaskScheduler.Default,
          async () =>
            await session.EventStream.CopyToAsync(fileStream, 81920, taskLifetime.ToCancellationToken()),
          TaskCreationOptions.None);

      // Stopping the session ends the event stream, so CopyToAsync completes once the duration
      // expires.
      var stopSessionAsync = StopSessionAsync(session, duration, taskLifetime);

      await Task.WhenAll(readEventStreamTask, stopSessionAsync);
    });
  }

  private async Task StopSessionAsync(EventPipeSession session, TimeSpan duration, Lifetime taskLifetime)
  {
    ourLogger.Verbose($"StopSessionAsync start pid:{myPid}");

    try
    {
      // Cancellation only cuts the wait short; the stop request below still runs.
      await Task.Delay(duration, taskLifetime.ToCancellationToken());
    }
    catch (TaskCanceledException)
    {
      // ignored
    }

    ourLogger.Verbose($"StopSessionAsync pid:{myPid}");

    try
    {
      // The stop gets its own ten-second lifetime instead of the task lifetime, so it can still be
      // sent after cancellation; the caught failures are swallowed, so a stop that times out or
      // cannot reach the process does not fail the recording.
      await session.StopAsync(Lifetime.Eternal.CreateTerminatedAfter(TimeSpan.FromSeconds(10)));
    }
    catch (TimeoutException)
    {
      // ignored
    }
    catch (OperationCanceledException)
    {
      // ignored
    }
    catch (EndOfStreamException)
    {
      // ignored
    }
    catch (PlatformNotSupportedException)
    {
      // ignored
    }
    catch (ServerNotAvailableException)
    {
      // ignored
    }

    ourLogger.Verbose($"StopSessionAsync pid:{myPid} finished");
  }
}
