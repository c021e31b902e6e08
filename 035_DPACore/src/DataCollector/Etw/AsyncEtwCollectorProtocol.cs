/*
 * Implements the client side of a binary request/response protocol with an ETW collector over a
 * named pipe. The caller first runs the handshake, which writes the protocol version and reads
 * back the collector's process id. After that, the caller starts the read loop. Each command is
 * written as a packet tagged with a fresh correlation id, and a callback for that id is stored in
 * a shared map. The read loop takes each incoming packet and either completes the matching
 * callback or, when no request waits for that id, hands the packet to the data receiver. When the
 * collector stops or the stream ends, the protocol becomes unavailable and every pending request
 * fails with OperationCanceledException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Etw
{
  /// <summary>
  /// One instance owns one connected pipe. The lifetime passed to the constructor bounds every pipe
  /// read and write.
  /// </summary>
  public class AsyncEtwCollectorProtocol
  {
    /// <summary>
    /// Each value is written as the first byte of an outgoing packet. Handshake is 0,
    /// StartCollectingClr is 3, and the members after it are 4 to 7.
    /// </summary>
    private enum Commands
    {
      Handshake,
      [UsedImplicitly] StartCollectingClr = 3,
      StartCollectingProcesses,
      StopCollecting,
      Stop,
      AbortCollecting
    }

    /// <summary>
    /// This is the status byte of every incoming packet. Cancelled never needs to be sent:
    /// OnCollectorStopped passes it to pending callbacks together with a null reader.
    /// </summary>
    private enum Answer
    {
      Ok = 1,
      Fail,
      Stopped,
      Cancelled = 255
    }

    /// <summary>
    /// The values run from 0 and then from 16001 to 16006. Only DpaCollectorStreamTerminated is
    /// raised locally, when the read loop hits a broken stream.
    /// </summary>
    private enum ErrorCode
    {
      NoError = 0,
      HostTerminationCommandReceived = 16001,
      HostDisconnected,
      CollectorClientStopped,
      ServerStopped,
      IncorrectProtocolVersion,
      DpaCollectorStreamTerminated
    }

    private static readonly ILogger ourLogger = Logging.Logger.GetLogger<AsyncEtwCollectorProtocol>();

    [NotNull] private readonly NamedPipeClientStream myStream;
    private readonly CancellationToken myCancellationToken;
    /// <summary>
    /// The handshake sends this as its first four bytes, little-endian, before any packet is
    /// exchanged.
    /// </summary>
    private const uint ProtocolVersion = 22u;

    public IProperty<bool> IsAvailable { get; }

    /// <summary>
    /// Keys are correlation ids and values are completion callbacks. The read loop removes an entry
    /// before invoking it, and OnCollectorStopped clears the whole map, so each callback runs at
    /// most once.
    /// </summary>
    private readonly ConcurrentDictionary<int, Action<Answer, BinaryReader>> myTransactionsMap =
        new ConcurrentDictionary<int, Action<Answer, BinaryReader>>();

    /// <summary>
    /// This field is static, so ids are unique across every instance in the process.
    /// Interlocked.Increment keeps them distinct under concurrent commands.
    /// </summary>
    private static int ourLastCorrelationId;

    public AsyncEtwCollectorProtocol(Lifetime lifetime, [NotNull] NamedPipeClientStream stream)
    {
      myStream = stream;
      // The nested lifetime ends with the outer one. Its termination cancels the token, which
      // aborts any pending ReadAsync or WriteAsync and ends the read loop.
      var lifetimeDefinition = Lifetime.Define(lifetime, "AsyncEtwCollectorProtocol");
      var pipeCancellationTokenSource = new CancellationTokenSource();
      lifetimeDefinition.Lifetime.OnTermination(() => pipeCancellationTokenSource.Cancel());
      myCancellationToken = pipeCancellationTokenSource.Token;

      // Availability starts as true. It drops to false only in OnCollectorStopped, and false also
      // ends the read loop.
      IsAvailable = new Property<bool>("AsyncEtwCollectorProtocol.IsAvailable", true);
    }

    /// <summary>
    /// With startReading false the caller starts the read loop itself (Start) after the first commands.
    /// </summary>
    public AsyncEtwCollectorProtocol(Lifetime lifetime, [NotNull] NamedPipeClientStream stream, bool startReading) : this(lifetime, stream)
    {
      // The task is not awaited, so an ApplicationException rethrown by the read loop stays inside
      // that task and does not reach this constructor.
      if (startReading)
        Start().NoAwait();
    }

    /// <summary>
    /// Runs the read loop.
    /// </summary>
    public Task Start() => StartReadAsync();

    /// <summary>
    /// The handshake: the collector answers with its process id.
    /// </summary>
    public Task<int> Ping() => HandshakeAsync();

    /// <summary>
    /// Sets who gets the collector's data; it takes effect at once.
    /// </summary>
    public Response SetDataReceiver(Action<Response> receiver)
    {
      // Packets already being processed are unaffected; only the next unmatched packet goes to the
      // new receiver.
      myDataReceiver = receiver;
      return Response.Done;
    }

    private Action<Response> myDataReceiver;

    /// <summary>
    /// Starts a sequence of commands that ExecuteAsync runs in order, each awaited when it gives a task.
    /// </summary>
    public CommandSequence LastCommand<T>(Func<AsyncEtwCollectorProtocol, T> command) => new CommandSequence(this).LastCommand(command);

    public sealed class CommandSequence(AsyncEtwCollectorProtocol protocol)
    {
      /// <summary>
      /// Every command is stored as returning object, so commands with different result types can
      /// share one list.
      /// </summary>
      private readonly List<Func<AsyncEtwCollectorProtocol, object>> myCommands = new();

      public CommandSequence LastCommand<T>(Func<AsyncEtwCollectorProtocol, T> command)
      {
        myCommands.Add(p => command(p));
        return this;
      }

      public async Task ExecuteAsync()
      {
        // Commands run strictly in list order. A command returning a Task, including a Task of T,
        // is awaited before the next one starts. A faulted task stops the rest of the sequence.
        foreach (var command in myCommands)
          if (command(protocol) is Task task)
            await task;
      }
    }

    public async Task<int> HandshakeAsync()
    {
      ourLogger.Verbose("Write protocol version: {0}", ProtocolVersion);

      // The buffer holds exactly the 4-byte version. GetBuffer avoids a copy, and only Length
      // bytes are sent.
      using (var memoryStream = new MemoryStream(4))
      {
        new BinaryWriter(memoryStream).Write(ProtocolVersion);
        try
        {
          await myStream.WriteAsync(memoryStream.GetBuffer(), 0, (int)memoryStream.Length, myCancellationToken);
        }
        catch (Exception e)
        {
          throw new ApplicationException("Can't write hanshake to DPA collector", e);
        }
      }

      // The reply has no packet header: one answer byte comes first, followed by a payload whose
      // shape depends on that byte.
      BinaryReader reader = await ReadDataAsync(1, "No handshake answer from DPA collector");

      var answer = (Answer)reader.ReadByte();
      if (answer == Answer.Ok)
      {
        // For Ok, the next 4 bytes are the collector's process id as Int32.
        reader = await ReadDataAsync(4, "No handshake pid from DPA collector");
        return reader.ReadInt32();
      }

      if (answer == Answer.Fail)
      {
        // For Fail, 8 bytes follow: an Int32 error code, then an Int32 message length, which
        // decides how many more bytes are read.
        reader = await ReadDataAsync(8, "Handshake fail from DPA collector");
        int errorCode = reader.ReadInt32();
        int messageLength = reader.ReadInt32();
        reader = await ReadDataAsync(messageLength, "Handshake fail from DPA collector, message");
        var message = Encoding.ASCII.GetString(reader.ReadBytes(messageLength));
        throw new ApplicationException($"Handshake error, code: {errorCode}, message: {message}");
      }

      // Any byte other than Ok or Fail, such as Stopped, also ends the handshake with an
      // exception.
      throw new ApplicationException($"Unknown handshake Answer: {answer}");
    }

    public async Task StartReadAsync()
    {
      // The loop runs until the lifetime ends or OnCollectorStopped marks the protocol
      // unavailable, so a stop notification ends reading after the current iteration.
      while (!myCancellationToken.IsCancellationRequested && IsAvailable.Value)
      {
        try
        {
          // This returns the body already fully read into memory, so the reader never blocks on
          // the pipe.
          var (reader, answer, correlationId) = await ReadPacketAsync();

          // A Stopped packet carries an Int32 error code, an Int32 length and an ASCII message,
          // and it applies to the whole connection rather than to one request.
          if (answer == Answer.Stopped)
          {
            var errorCode = reader.ReadInt32();
            var messageLength = reader.ReadInt32();
            var message = Encoding.ASCII.GetString(reader.ReadBytes(messageLength));
            OnCollectorStopped(errorCode, message);
          }
          else
          {
            ourLogger.Verbose("Received answer correlationId: {0}, answer: {1}", correlationId, answer);
            // An id found in the map belongs to a command sent through DoTransactionAsync. An id
            // not in the map is forwarded to the data receiver with the answer byte as its code
            // and the raw body bytes.
            if (!myTransactionsMap.TryGetValue(correlationId, out var transaction))
            {
              // A packet that no request waits for is the collector's data.
              if (myDataReceiver != null)
                myDataReceiver(new Response((int) answer, ((MemoryStream) reader.BaseStream).ToArray()));
              else
                ourLogger.Error("Unknown correlation id: {0}", correlationId);
              continue;
            }

            // The entry is removed before the callback runs, so a second packet with the same id
            // goes to the data receiver instead.
            myTransactionsMap.TryRemove(correlationId, out var _);
            transaction(answer, reader);
          }
        }
        catch (System.IO.EndOfStreamException e)
        {
          // This is not rethrown. Because OnCollectorStopped sets IsAvailable to false, the while
          // condition ends the loop quietly.
          OnCollectorStopped((int)ErrorCode.DpaCollectorStreamTerminated, e.Message);
        }
        catch (ApplicationException e)
        {
          // ReadDataAsync wraps pipe failures and cancellation in ApplicationException. Pending
          // requests are cancelled first, and then the read task faults.
          OnCollectorStopped((int)ErrorCode.DpaCollectorStreamTerminated, e.Message);
          throw;
        }
      }
    }

    private void OnCollectorStopped(int errorCode, string message)
    {
      switch ((ErrorCode)errorCode)
      {
        case ErrorCode.NoError:
          ourLogger.Verbose("Collector stopped");
          break;
        case ErrorCode.HostTerminationCommandReceived:
          ourLogger.Error($"Etw collector host was stopped: {errorCode} - {message}");
          break;
        default:
          ourLogger.Warn($"Collector stopped with error: {errorCode} - {message}");
          break;
      }

      // Setting this false before failing the callbacks means the read loop will not pick up
      // another packet once this handler returns.
      IsAvailable.Value = false;
      // Each pending caller gets OperationCanceledException. The null reader is harmless because
      // the Cancelled branch never reads it.
      foreach (var transaction in myTransactionsMap)
      {
        transaction.Value(Answer.Cancelled, null);
      }

      // Clearing the map after the loop drops the callbacks that were just completed, so a late
      // answer for one of them goes to the data receiver.
      myTransactionsMap.Clear();
    }

    private Task WriteCommandAsync(int correlationId, Commands command, Action<BinaryWriter> bodyWriter)
    {
      using (var bodyStream = new MemoryStream())
      {
        var bodyWriterStream = new BinaryWriter(bodyStream);
        bodyWriter(bodyWriterStream);

        // The body is built first because its length must precede it in the packet header.
        int bodyLength = (int)bodyStream.Length;

        // The header is 9 bytes: a 1-byte command, a 4-byte id and a 4-byte length. For example,
        // StopCollecting has an 8-byte body, which makes a 17-byte packet.
        using (var packetStream = new MemoryStream(sizeof(byte) + sizeof(int) * 2 + bodyLength))
        {
          // Write packet: command|correlationId|length|body
          var packetBinaryWriter = new BinaryWriter(packetStream);
          packetBinaryWriter.Write((byte)command);
          packetBinaryWriter.Write(correlationId);
          packetBinaryWriter.Write(bodyLength);
          packetBinaryWriter.Write(bodyStream.ToArray());

          // Only Length bytes of the pooled buffer are sent. The write is cancelled through the
          // lifetime token.
          return myStream.WriteAsync(packetStream.GetBuffer(), 0, (int)packetStream.Length, myCancellationToken);
        }
      }
    }

    /// <summary>
    /// The incoming header order differs from the outgoing one: the correlation id comes first,
    /// then the answer byte, then the length. That is 9 bytes in total.
    /// </summary>
    private async Task<(BinaryReader, Answer, int)> ReadPacketAsync()
    {
      // read packet: correlationId|answer|length|body
      BinaryReader reader = await ReadDataAsync(sizeof(int) + sizeof(byte) + sizeof(int), "Error receive packet header");
      var calleeId = reader.ReadInt32();
      var answer = (Answer)reader.ReadByte();
      var length = reader.ReadInt32();
      // A zero length yields an empty reader, and the Ok handlers that read nothing, such as Unit
      // results, still work.
      return (await ReadDataAsync(length, "Error receive packet data"), answer, calleeId);
    }

    private async Task<BinaryReader> ReadDataAsync(int size, string error)
    {
      var buffer = new byte[size];
      // A pipe read may return fewer bytes than asked for, so the loop keeps reading until all
      // size bytes have arrived.
      int readCount = size;
      int position = 0;
      try
      {
        while (readCount > 0)
        {
          int read = await myStream.ReadAsync(buffer, position, readCount, myCancellationToken);
          // A zero-byte read while still connected is not treated as an error; the loop simply
          // reads again.
          if (read == 0 && !myStream.IsConnected)
          {
            throw new EndOfStreamException("DPA Collector is disconnected");
          }

          readCount -= read;
          position += read;
        }
      }
      catch (EndOfStreamException)
      {
        // EndOfStreamException is let through unwrapped so the read loop can tell a disconnect
        // apart from other failures.
        throw;
      }
      catch (Exception e)
      {
        // Cancellation and I/O errors become ApplicationException carrying the caller's context
        // text.
        throw new ApplicationException(error, e);
      }

      // The reader wraps exactly size bytes, so the next command is not read past the current
      // packet.
      return new BinaryReader(new MemoryStream(buffer));
    }

    public Task<uint> StartCollectingClrAsync(
      CollectFlags flags, uint pid, uint handleOwnerPid, uint streamingFileHandle,
      int? countersRefreshInterval,
      [CanBeNull] IEnumerable<Guid> counterProviderGuids,
      [CanBeNull] string metrics, int? metricsRefreshInterval, int? metricsMaxTimeSeries, int? metricsMaxHistograms,
      uint? debuggerWorkerPid)
    {
      return DoTransactionAsync(Commands.StartCollectingClr,
        writer =>
        {
          writer.Write(pid);
          writer.Write(handleOwnerPid);
          writer.Write(streamingFileHandle);
          writer.Write((ulong)flags);
          // A missing debugger worker pid is sent as uint.MaxValue rather than 0.
          writer.Write(debuggerWorkerPid ?? uint.MaxValue);
          // Missing intervals and limits, here and below, are sent as 0.
          writer.Write(countersRefreshInterval ?? 0);

          var providerGuids = counterProviderGuids?.ToList();
          // The count is always written, even when no list is given, and each GUID then follows as
          // 16 bytes.
          writer.Write((uint)(providerGuids?.Count ?? 0));
          if (counterProviderGuids != null)
          {
            foreach (var guid in providerGuids)
            {
              writer.Write(guid.ToByteArray());
            }
          }

          // The metrics text is sent as an Int32 character count, followed by the characters
          // written by BinaryWriter. A null value gives count 0 and no characters.
          writer.Write(metrics?.Length ?? 0);
          writer.Write((metrics ?? "").ToCharArray());
          writer.Write(metricsRefreshInterval ?? 0);
          writer.Write(metricsMaxTimeSeries ?? 0);
          writer.Write(metricsMaxHistograms ?? 0);
        },
        reader => reader.ReadUInt32());
    }

    public Task AbortCollectingAsync(uint errorCode, uint pid, uint handleOwnerPid, uint streamingFileHandle,
      CollectFlags flags)
    {
      ourLogger.Verbose("Write start collecting clr: pid:{0} handle owner pid: {1}", pid, handleOwnerPid);

      return DoTransactionAsync(Commands.AbortCollecting,
        writer =>
        {
          writer.Write(pid);
          writer.Write(handleOwnerPid);
          writer.Write(streamingFileHandle);
          writer.Write((ulong)flags);
          writer.Write(errorCode);
        },
        _ => Unit.Instance);
    }

    private async Task<T> DoTransactionAsync<T>(Commands command, Action<BinaryWriter> payloadWriter,
      Func<BinaryReader, T> payloadReader)
    {
      var result = new TaskCompletionSource<T>();

      // The id is shared with StopAsync, which draws from the same counter.
      int correlationId = Interlocked.Increment(ref ourLastCorrelationId);

      ourLogger.Verbose("{0} command: {1} CorrelationId:{2}", nameof(DoTransactionAsync), command, correlationId);

      // The callback is registered before the write, so an answer arriving immediately after the
      // send finds its entry.
      myTransactionsMap.TryAdd(correlationId, (answer, reader) =>
      {
        ourLogger.Verbose("Read answer: {0}", answer);
        switch (answer)
        {
          case Answer.Ok:
            // The reply body is decoded here, on the read-loop thread, by the command-specific
            // payload reader.
            result.SetResult(payloadReader(reader));
            ourLogger.Verbose("Received ok");
            break;

          // Cancelled normally comes from OnCollectorStopped, when the connection ends while this
          // request is pending.
          case Answer.Cancelled:
            ourLogger.Verbose("Received cancelled");
            result.SetException(new OperationCanceledException());
            break;

          // A Fail body has the same layout as a Stopped one: an Int32 code, an Int32 length and
          // an ASCII message. It becomes a CollectorException.
          case Answer.Fail:
            int errorCode = reader.ReadInt32();
            int messageLength = reader.ReadInt32();
            var message = Encoding.ASCII.GetString(reader.ReadBytes(messageLength));
            result.SetException(new CollectorException(errorCode, message));
            ourLogger.Verbose("Received error with code: {0} message: {1}", errorCode, message);
            break;

          default:
            ourLogger.Error("Received unknown answer {0}", answer);
            result.SetException(new CollectorException(0, $"unknown answer received {answer}"));
            break;
        }
      });

      // A failed write faults this task, but the map entry for the id stays until the collector
      // stops.
      await WriteCommandAsync(correlationId, command, payloadWriter);

      return await result.Task;
    }

    public Task<uint> StartCollectingProcessesAsync(uint handleOwnerPid, uint streamingFileHandle)
    {
      ourLogger.Verbose("Write start collecting processes: handle owner pid: {0}", handleOwnerPid);

      return DoTransactionAsync(Commands.StartCollectingProcesses,
        writer =>
        {
          writer.Write(handleOwnerPid);
          writer.Write(streamingFileHandle);
        },
        reader =>
        {
          uint sessionId = reader.ReadUInt32();
          ourLogger.Verbose("Collecting started, sessionId:{0}", sessionId);
          return sessionId;
        });
    }

    public Task StopCollectingAsync(uint sessionId, uint reason)
    {
      ourLogger.Verbose($"Write stop collecting sessionId:{sessionId} reason:{reason}");

      return DoTransactionAsync(Commands.StopCollecting,
        writer =>
        {
          writer.Write(sessionId);
          writer.Write(reason);
        },
        _ => Unit.Instance);
    }

    public Task StopAsync()
    {
      ourLogger.Verbose("Write stop");

      // No callback is registered for this id, so the returned task completes once the packet is
      // written. Any reply carrying this id would be treated as an unmatched packet.
      return WriteCommandAsync(Interlocked.Increment(ref ourLastCorrelationId), Commands.Stop, _ => { });
    }
  }

  /// <summary>
  /// Carries the collector's numeric error code as the Win32 error code, together with its message.
  /// </summary>
  public class CollectorException : Win32Exception
  {
    public CollectorException(int errorCode, [CanBeNull] string message)
      : base(errorCode, message)
    {
    }
  }
}
