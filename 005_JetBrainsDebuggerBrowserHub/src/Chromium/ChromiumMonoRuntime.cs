/*
 * Bridges a Mono WebAssembly runtime in a Chromium page to an Rd debugger worker. Command packets
 * from the Rd model's SendRuntimeCommand are decoded and either answered locally (VirtualMachine
 * command 4, which completes attach and resumes the page) or forwarded through the command
 * adapter, and the reply is serialized back to bytes. In the other direction, Debugger.Paused
 * events are matched by the top frame's function name. The packed Mono event is then read from the
 * page using the buffer layout that name implies, patched by the adapter and posted to the Rd
 * model on the Rd scheduler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ChromeProtocol.Core;
using ChromeProtocol.Runtime.Messaging;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Extensions;
using JetBrains.Debugger.BrowserHub.Js;
using JetBrains.Debugger.BrowserHub.State;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Soft.Packets;
using Mono.Debugging.Soft.Packets.Commands;
using Newtonsoft.Json.Linq;
using static ChromeProtocol.Domains.Debugger;
using static ChromeProtocol.Domains.Runtime;
using IRdMonoRuntime = JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker.RdMonoRuntime;

namespace JetBrains.Debugger.BrowserHub.Chromium
{
  public class ChromiumMonoRuntime : MonoRuntime
  {
    private readonly ChromiumConnectedPage myPage;
    private readonly IScopedProtocolClient myPageClient;
    private readonly ChromiumMonoMessenger myMessenger;
    private readonly WasmMonoCommandAdapter myCommandAdapter;
    private readonly IScheduler myRdScheduler;
    private readonly Lifetime myLifetime;
    private readonly ILogger myLogger;

    /// <summary>
    /// The constructor is private, so this is the way to get an instance, and Rd initialization is
    /// awaited before the runtime is handed out.
    /// </summary>
    public static async Task<ChromiumMonoRuntime> CreateAsync(int runtimeId,
      int generation,
      IRuntimeJsCommandFactory jsCommandFactory,
      ChromiumConnectedPage page,
      ChromiumMonoMessenger messenger,
      WasmMonoCommandAdapter commandAdapter,
      IScheduler rdScheduler,
      Lifetime lifetime)
    {
      var runtime =
        new ChromiumMonoRuntime(runtimeId, generation, jsCommandFactory, page, messenger, commandAdapter, rdScheduler,
          lifetime);

      await runtime.InitializeRdAsync().ConfigureAwait(false);

      return runtime;
    }

    private ChromiumMonoRuntime(
      int runtimeId,
      int generation,
      IRuntimeJsCommandFactory jsCommandFactory,
      ChromiumConnectedPage page,
      ChromiumMonoMessenger messenger,
      WasmMonoCommandAdapter commandAdapter,
      IScheduler rdScheduler,
      Lifetime lifetime)
      : base(runtimeId, generation, jsCommandFactory, lifetime)
    {
      myPage = page;
      myPageClient = page.PageClient;
      myMessenger = messenger;
      myCommandAdapter = commandAdapter;
      myRdScheduler = rdScheduler;
      myLifetime = lifetime;

      // Nests two subloggers so every message carries both the page id and the runtime id.
      myLogger = ILoggerEx.GetSublogger(
        ILoggerEx.GetSublogger(
          Logger.GetLogger<ChromiumMonoRuntime>(),
          $"PageId: {myPage.PageId}"
        ), $"Runtime: {RuntimeId}"
      );

      // The interrupt handler sends the attach notification only from ReadyToAttach, so a runtime
      // still Initializing is never attached by that path.
      State.Value = MonoRuntimeState.Initializing;
    }

    protected override async Task<IRdMonoRuntime> CreateRd()
    {
      var rd = await base.CreateRd().ConfigureAwait(false);

      RdTaskEx.SetAsync(rd.SendRuntimeCommand, HandleSendRuntimeCommandAsync);

      // Page teardown is relayed into this runtime's own OnDestroy, so the handler below runs for
      // it as well.
      myPage.OnDestroy += exitCode => { OnDestroy?.Invoke(exitCode); };

      OnDestroy += exitCode =>
      {
        // Sends a VMDEATH event with zero header fields. The exit code is byte-reversed before
        // GetBytes, so on a little-endian host an exit code of 1 becomes the bytes 00 00 00 01.
        SendRuntimeEvent(new EventPacket(0, 0, (byte)Mono.Debugging.Soft.Packets.Events.EventType.VMDEATH, 0, System.BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(exitCode))), myLifetime);
      };

      // The subscription is bound to the runtime lifetime, so pause handling stops when that
      // lifetime ends.
      myPageClient.SubscribeAsync<Paused>(myLifetime, HandlePausedEventAsync);

      return rd;
    }

    private async Task<byte[]> HandleSendRuntimeCommandAsync(Lifetime lifetime, byte[] packetBytes)
    {
      var command = CommandPacket.FromBytes(packetBytes, 0, packetBytes.Length);

      ReplyPacket p;
      // This one command is answered here, and every other command goes to the adapter.
      if (command.CommandSet == CommandSet.VirtualMachine && command.Command == 4)
      {
        p = await processInterrupt(command).ConfigureAwait(false);
      }
      else
      {
        p = await myCommandAdapter.SendCommandAsync(command).ConfigureAwait(false);
      }

      return Serialize(p);

      async Task<ReplyPacket> processInterrupt(CommandPacket command)
      {
        // Only the first such command after ReadyToAttach notifies Mono; the state change makes
        // later ones skip straight to the resume.
        if (State.Value == MonoRuntimeState.ReadyToAttach)
        {
          await myMessenger.NotifyMonoAsync(WasmMonoNotification.DebuggerAttachRequested).ConfigureAwait(false);
          State.Value = MonoRuntimeState.DebuggerAttached;
        }

        // A failed resume is logged and swallowed, so the worker still receives a success reply.
        try
        {
          await myPageClient.SendCommandAsync(ChromeProtocol.Domains.Debugger.Resume()).ConfigureAwait(false);
        }
        catch (ProtocolErrorException exception)
        {
          myLogger.Warn(
            $"Error occured while performing resume. Since it can be due to unnecessary resume, it will be skipped. Message: {exception.Message}");
        }

        // Replies with error code 0 and an empty payload, echoing the command id.
        return new ReplyPacket(command.Id, 0, PackedPayload.Empty);
      }
    }

    private async Task HandlePausedEventAsync(Paused pausedEvent)
    {
      var packedPayload = await requestMonoEventPayload().ConfigureAwait(false);
      // A null payload comes from a pause with no frames or an unrecognized top function; nothing
      // is sent and the page is not resumed here.
      if (packedPayload is PackedPayload p)
      {
        // Some intercepted events should be handled entirely differently
        // (e.g. skip them from ingress queue or do entirely unique handling)
        if (myCommandAdapter.PatchEventPacket(p.Bytes) is { } rawPackedEvent)
          SendRuntimeEvent(rawPackedEvent, myLifetime);
        else
          await skipRuntimeEvent(p).ConfigureAwait(false);
      }

      async Task<PackedPayload?> requestMonoEventPayload()
      {
        var frames = pausedEvent.CallFrames;
        if (!frames.Any())
          return null;

        // The top frame's function name selects the buffer layout, and underscore-prefixed names
        // are accepted as equivalents.
        switch (frames[0].FunctionName)
        {
        case "mono_wasm_fire_debugger_agent_message":
        case "_mono_wasm_fire_debugger_agent_message":
          return await RequestMonoEventPayload(pausedEvent, WasmMonoBufferLayout.Net7).ConfigureAwait(false);
        case "mono_wasm_fire_debugger_agent_message_with_data_to_pause":
          // https://github.com/dotnet/runtime/blob/6038e866780b69a31fdab75789d5440e6620eec8/src/mono/browser/runtime/debug.ts#L42
        case "_mono_wasm_fire_debugger_agent_message_with_data_to_pause":
          return await RequestMonoEventPayload(pausedEvent, WasmMonoBufferLayout.Net8).ConfigureAwait(false);
        default:
          return null;
        }
      }

      async Task skipRuntimeEvent(PackedPayload packedPayload)
      {
        // Logs the byte at offset 16 of the payload as the event kind. The resume that follows
        // keeps the page from staying paused on an event the worker never sees.
        myLogger.Info($"Event will not be sent to debugger worker. Kind: {(Mono.Debugging.Soft.Packets.Events.EventType)packedPayload.Bytes[17 - 1]}, Base64: {packedPayload.Base64}");
        await myPageClient.SendCommandAsync(ChromeProtocol.Domains.Debugger.Resume());
      }
    }

    public byte[] Serialize(ReplyPacket packet)
    {
      // Passes 0x80 as the flags value, copies the reply data in, then copies the writer's
      // contents into a buffer of exactly its length.
      using var writer = new ReplyPacketWriter(packet.Id, 0x80, packet.ErrorCode);

      writer.WriteBytes(packet.Data.Bytes, 0, packet.Data.Bytes.Length);
      var data = new byte[writer.Length];
      writer.SaveTo(data, 0, data.Length);

      return data;
    }

    /// <summary>
    /// Net7 evaluates a factory-built expression by value and reads its string value. Net8 reads
    /// the first property of the top frame's first scope object. A missing value becomes an empty
    /// payload string, and any other layout throws.
    /// </summary>
    private async Task<PackedPayload?> RequestMonoEventPayload(Paused pausedEvent, WasmMonoBufferLayout layout = WasmMonoBufferLayout.Latest)
    {
      switch (layout)
      {
        case WasmMonoBufferLayout.Net7:
          var expressionToPollBufferReceived = JsCommandFactory.GetDebuggerAgentBufferReceived();
          var evaluateExpressionResult = await myPageClient.SendCommandAsync(Evaluate(expressionToPollBufferReceived,
            returnByValue: true)).ConfigureAwait(false);
          var nativeTransportBase64Buffer = evaluateExpressionResult.Result.Value?["value"]?.Value<string>() ?? string.Empty;
          return new PackedPayload(nativeTransportBase64Buffer);
        case WasmMonoBufferLayout.Net8:
          var incomingPacketId = ExtractIncomingPacketObjectId(pausedEvent);
          var properties = await myPageClient.SendCommandAsync(GetProperties(new RemoteObjectIdType(incomingPacketId)))
              .ConfigureAwait(false);
          var incomingPacket = properties.Result[0].Value?.Value?.Value<string>() ?? string.Empty;
          return new PackedPayload(incomingPacket);
        default:
          throw new ArgumentOutOfRangeException(nameof(layout), layout, null);
      }
    }

    private string ExtractIncomingPacketObjectId(Paused pausedEvent)
    {
      // Takes the first scope of the top frame; when it has no object id, an empty string is
      // returned.
      return pausedEvent.CallFrames[0].ScopeChain[0].Object.ObjectId?.Value ?? string.Empty;
    }

    private void SendRuntimeEvent(EventPacket packet, Lifetime lifetime)
    {
      SendRuntimeEvent(packet.ToBytes(), lifetime);
    }

    private void SendRuntimeEvent(byte[] payload, Lifetime lifetime)
    {
      // Marshals delivery onto the Rd scheduler under the given lifetime, because callers run on
      // protocol threads.
      myRdScheduler.InvokeOrQueue(lifetime, () => Rd.OnRuntimeEvent(payload));
    }
  }
}
