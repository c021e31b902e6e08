// Stands in for the protocol framework's RdCall: carries a request to the other end's handler and its result, error or cancellation back.
using System;
using System.Collections.Concurrent;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rd.Tasks
{
  /// <summary>
  /// Messages: byte kind (0 request, 1 response, 2 cancel), int64 call id, then for a request the request value,
  /// for a response a byte status and the result value or the error text. A model in the result is bound on both ends
  /// until the caller's lifetime ends, which then sends a cancel.
  /// </summary>
  public class RdCall<TReq, TRes> : RdReactiveBase, IRdCall<TReq, TRes>, IRdEndpoint<TReq, TRes>
  {
    private readonly CtxReadDelegate<TReq> myReadRequest;
    private readonly CtxWriteDelegate<TReq> myWriteRequest;
    private readonly CtxReadDelegate<TRes> myReadResponse;
    private readonly CtxWriteDelegate<TRes> myWriteResponse;
    private readonly ConcurrentDictionary<long, (RdTask<TRes> Task, IScheduler Scheduler, Lifetime Lifetime)> myPending = new ConcurrentDictionary<long, (RdTask<TRes>, IScheduler, Lifetime)>();
    private readonly ConcurrentDictionary<long, LifetimeDefinition> myRunning = new ConcurrentDictionary<long, LifetimeDefinition>();
    private Func<Lifetime, TReq, RdTask<TRes>> myHandler;
    private Lifetime myBindLifetime = Lifetime.Terminated;
    private long myNextCallId;

    public RdCall(CtxReadDelegate<TReq> readRequest, CtxWriteDelegate<TReq> writeRequest, CtxReadDelegate<TRes> readResponse, CtxWriteDelegate<TRes> writeResponse)
    {
      myReadRequest = readRequest;
      myWriteRequest = writeRequest;
      myReadResponse = readResponse;
      myWriteResponse = writeResponse;
    }

    /// <summary>When set, the handler may answer later; the answer is sent whenever its task completes.</summary>
    public bool Async { get; set; }

    protected override IScheduler WireScheduler => SynchronousScheduler.Instance;

    public void Set(Func<Lifetime, TReq, RdTask<TRes>> handler) => myHandler = handler;

    /// <summary>A handler that answers at once.</summary>
    public void Set(Func<TReq, TRes> handler) => myHandler = (_, request) => RdTask.Successful(handler(request));

    public void Set(Func<Lifetime, TReq, TRes> handler) => myHandler = (lifetime, request) => RdTask.Successful(handler(lifetime, request));

    protected override void Init(Lifetime lifetime)
    {
      myBindLifetime = lifetime;
      base.Init(lifetime);
      lifetime.OnTermination(() =>
      {
        foreach (var pending in myPending.Values) pending.Task.SetCancelled();
        myPending.Clear();
      });
    }

    public IRdTask<TRes> Start(Lifetime lifetime, TReq request, IScheduler responseScheduler = null)
    {
      var task = new RdTask<TRes>();
      if (!IsBound)
      {
        // Both ends in one process: an unbound call with a handler is answered here.
        if (myHandler != null) return myHandler(lifetime, request);
        task.Set(new InvalidOperationException($"{this} is not bound"));
        return task;
      }
      var callId = Interlocked.Increment(ref myNextCallId);
      myPending[callId] = (task, responseScheduler ?? SynchronousScheduler.Instance, lifetime);
      var ctx = SerializationContext;
      lifetime.TryOnTermination(() =>
      {
        if (!myPending.TryRemove(callId, out _)) return;
        task.SetCancelled();
        if (IsBound) Proto.Wire.Send(RdId, writer => { writer.Write((byte)2); writer.Write(callId); });
      });
      Proto.Wire.Send(RdId, writer =>
      {
        writer.Write((byte)0);
        writer.Write(callId);
        myWriteRequest(ctx, writer, request);
      });
      return task;
    }

    public TRes Sync(TReq request, RpcTimeouts timeouts = null)
    {
      using var definition = new LifetimeDefinition();
      var task = Start(definition.Lifetime, request);
      var timeout = (timeouts ?? RpcTimeouts.Default).ErrorAwaitTime;
      using var done = new ManualResetEventSlim();
      task.Result.Advise(definition.Lifetime, _ => done.Set());
      // Only ErrorAwaitTime is used here: the wait gives up with a TimeoutException, and
      // WarnAwaitTime is never read. The library also logs a warning once WarnAwaitTime has
      // passed.
      if (!done.Wait(timeout >= TimeSpan.FromMilliseconds(int.MaxValue) ? Timeout.InfiniteTimeSpan : timeout))
        throw new TimeoutException($"{this}: no answer in {timeout}");
      return task.Result.Value.Unwrap();
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = reader.ReadByte();
      var callId = reader.ReadLong();
      switch (kind)
      {
        case 0:
          var request = myReadRequest(SerializationContext, reader);
          Proto.Scheduler.Queue(() => Answer(callId, request));
          break;
        case 1:
          if (!myPending.TryRemove(callId, out var pending)) return;
          var status = (RdTaskStatus)reader.ReadByte();
          // A faulted answer comes back as a plain Exception holding only the sender's exception
          // type name and message. The library instead rebuilds an RdFault that also carries the
          // remote stack trace.
          var result = status switch
          {
            RdTaskStatus.Success => RdTaskResult<TRes>.Success(myReadResponse(SerializationContext, reader)),
            RdTaskStatus.Canceled => RdTaskResult<TRes>.Cancelled(),
            _ => RdTaskResult<TRes>.Faulted(new Exception(reader.ReadString()))
          };
          if (result.Status == RdTaskStatus.Success && result.Result is IRdBindable model && pending.Lifetime.IsAlive)
          {
            model.Bind(pending.Lifetime, this, "$" + callId);
            pending.Lifetime.TryOnTermination(() => { if (IsBound) Proto.Wire.Send(RdId, writer => { writer.Write((byte)2); writer.Write(callId); }); });
          }
          pending.Scheduler.Queue(() => pending.Task.Set(result));
          break;
        case 2:
          if (myRunning.TryRemove(callId, out var running)) running.Terminate();
          break;
      }
    }

    private void Answer(long callId, TReq request)
    {
      var definition = new LifetimeDefinition(myBindLifetime);
      myRunning[callId] = definition;
      RdTask<TRes> task;
      try
      {
        if (myHandler == null) throw new InvalidOperationException($"{this}: no handler is set");
        task = myHandler(definition.Lifetime, request);
      }
      catch (OperationCanceledException)
      {
        task = RdTask.Cancelled<TRes>();
      }
      catch (Exception e)
      {
        task = RdTask.Faulted<TRes>(e);
      }
      task.Result.Advise(definition.Lifetime, result =>
      {
        if (result.Status == RdTaskStatus.Faulted) JetBrains.Diagnostics.LogEx.Error(JetBrains.Diagnostics.Log.GetLog<RdCall<TReq, TRes>>(), result.Error, $"{this}: the handler failed");
        var model = result.Status == RdTaskStatus.Success ? result.Result as IRdBindable : null;
        if (model == null) myRunning.TryRemove(callId, out _);
        else
        {
          model.Identify(Proto.Identities, Proto.Identities.Next(RdId));
          model.Bind(definition.Lifetime, this, "$" + callId);
        }
        var ctx = SerializationContext;
        Proto.Wire.Send(RdId, writer =>
        {
          writer.Write((byte)1);
          writer.Write(callId);
          writer.Write((byte)result.Status);
          if (result.Status == RdTaskStatus.Success) myWriteResponse(ctx, writer, result.Result);
          else if (result.Status == RdTaskStatus.Faulted) writer.Write(result.Error.GetType().Name + ": " + result.Error.Message);
        });
        if (model == null) definition.Terminate();
      });
    }

    public static RdCall<TReq, TRes> Read(SerializationCtx ctx, UnsafeReader reader, CtxReadDelegate<TReq> readRequest, CtxWriteDelegate<TReq> writeRequest, CtxReadDelegate<TRes> readResponse, CtxWriteDelegate<TRes> writeResponse) =>
      new RdCall<TReq, TRes>(readRequest, writeRequest, readResponse, writeResponse).WithId(RdId.Read(reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, RdCall<TReq, TRes> call) => call.RdId.Write(writer);

    public override void Print(PrettyPrinter printer) => printer.Print($"RdCall `{Location}`");
  }
}
