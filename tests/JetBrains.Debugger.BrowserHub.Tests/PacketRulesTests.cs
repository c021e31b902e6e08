/*
 * Tests soft debugger packet encoding and WasmMonoCommandAdapter, which sits between the debugger
 * and a messenger to the wasm runtime. Some commands it answers itself, some it rewrites before
 * sending, and some replies it rewrites on the way back. RecordingMessenger answers with a
 * function of each command and keeps the last one sent, so a test can tell whether a command
 * reached the runtime. Write serializes values with SoftPacketWriter to build runtime replies and
 * expected payloads.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Debugger.BrowserHub.Exceptions;
using JetBrains.Debugger.BrowserHub.Js;
using JetBrains.Debugger.BrowserHub.Messaging;
using JetBrains.Debugger.BrowserHub.StaticWebAssets;
using JetBrains.Util;
using Mono.Debugging.Soft.Packets;
using Mono.Debugging.Soft.Packets.Commands;
using Mono.Debugging.Soft.Packets.Events;

namespace JetBrains.Debugger.BrowserHub.Tests;

public class PacketRulesTests
{
  /// <summary>Answers each command with the reply it is given and keeps what it was sent.</summary>
  private sealed class RecordingMessenger(Func<CommandPacket, PackedPayload> reply) : IWasmMonoMessenger
  {
    /// <summary>
    /// This stays null until the adapter forwards a command.
    /// </summary>
    public CommandPacket? Sent;

    public Task<ReplyPacket> SendToMonoAsync(CommandPacket packet)
    {
      Sent = packet;
      // The reply reuses the command's id with error code 0.
      return Task.FromResult(new ReplyPacket(packet.Id, 0, reply(packet)));
    }

    public Task NotifyMonoAsync(WasmMonoNotification notification) => Task.CompletedTask;
  }

  private static byte[] Write(Action<SoftPacketWriter> write)
  {
    var stream = new MemoryStream();
    write(new SoftPacketWriter(stream));
    return stream.ToArray();
  }

  [Fact]
  public void Packets_round_trip_through_their_wire_form()
  {
    // The command has id 7, set Assembly, command GetLocation and four argument bytes holding 5.
    // Those bytes are "AAAABQ==" in Base64.
    var command = new CommandPacket(7, CommandSet.Assembly, (byte) CmdAssembly.GetLocation, new PackedPayload(new byte[] { 0, 0, 0, 5 }));
    var read = CommandPacket.FromBytes(command.ToBytes(), 0, command.ToBytes().Length);
    Assert.Equal((7u, CommandSet.Assembly, (byte) 1, "AAAABQ=="), (read.Id, read.CommandSet, read.Command, read.Arguments.Base64));
    // The full packet is 15 bytes: an 11-byte header plus 4 argument bytes. Reading only 12 of
    // them is refused.
    Assert.Throws<ArgumentException>(() => CommandPacket.FromBytes(command.ToBytes(), 0, 12));

    using var reply = new ReplyPacketWriter(9, 0x80, 3);
    reply.WriteBytes(new byte[] { 1, 2 }, 0, 2);
    var bytes = new byte[reply.Length];
    reply.SaveTo(bytes, 0, bytes.Length);
    // The bytes read as: length 13 (the 11-byte header plus 2 data bytes), id 9, flag 0x80 marking
    // a reply, error code 3 as two big-endian bytes, then the data 1, 2.
    Assert.Equal(new byte[] { 0, 0, 0, 13, 0, 0, 0, 9, 0x80, 0, 3, 1, 2 }, bytes);

    var death = new EventPacket(0, 0, (byte) EventType.VMDEATH, 0, new byte[] { 0, 0, 0, 1 }).ToBytes();
    Assert.Equal((byte) EventType.VMDEATH, death[16]);
    // Bytes 9 and 10 hold the Event command set and command 100. Byte 16 holds the event kind,
    // after the 11-byte header, a suspend-policy byte and a four-byte event count.
    Assert.Equal(((byte) CommandSet.Event, (byte) 100), (death[9], death[10]));
  }

  [Fact]
  public async Task Adapter_answers_exit_itself_and_patches_commands_before_they_reach_the_runtime()
  {
    var messenger = new RecordingMessenger(_ => PackedPayload.Empty);
    var adapter = new WasmMonoCommandAdapter(messenger, new OutputFolderAssetResolver(FileSystemPath.Parse("/nowhere/App.dll")));

    // Exit gets an answer with the same id and no error, while Sent stays null, so the command
    // never reaches the runtime.
    var exit = await adapter.SendCommandAsync(new CommandPacket(1, CommandSet.VirtualMachine, (byte) CmdVirtualMachine.Exit, PackedPayload.Empty));
    Assert.Equal((1u, (ushort) 0), (exit.Id, exit.ErrorCode));
    Assert.Null(messenger.Sent);

    // The runtime receives only 9, 8: the adapter strips the leading eight bytes (the int32 values
    // 1 and 2).
    await adapter.SendCommandAsync(new CommandPacket(2, CommandSet.VirtualMachine, (byte) CmdVirtualMachine.InvokeMethod, new PackedPayload(new byte[] { 0, 0, 0, 1, 0, 0, 0, 2, 9, 8 })));
    Assert.Equal(new byte[] { 9, 8 }, messenger.Sent!.Value.Arguments.Bytes);

    // The second byte, 1, is sent as 0, and the other bytes are unchanged.
    await adapter.SendCommandAsync(new CommandPacket(3, CommandSet.EventRequest, (byte) CmdEventRequest.Set, new PackedPayload(new byte[] { 10, 1, 4, 0 })));
    Assert.Equal(new byte[] { 10, 0, 4, 0 }, messenger.Sent!.Value.Arguments.Bytes);
  }

  [Fact]
  public async Task Adapter_patches_replies_the_debugger_reads_differently()
  {
    // The output folder holds an App.dll made of the two bytes 77, 90. The resolver looks up
    // assemblies there.
    var output = Directory.CreateTempSubdirectory("hub-output-").FullName;
    File.WriteAllBytes(Path.Combine(output, "App.dll"), new byte[] { 77, 90 });
    var messenger = new RecordingMessenger(packet => (packet.CommandSet, packet.Command) switch
    {
      (CommandSet.VirtualMachine, (byte) CmdVirtualMachine.Version) => new PackedPayload(Write(w => { w.WriteString("mono"); w.WriteInt32(2); w.WriteInt32(61); w.WriteInt32(99); })),
      (CommandSet.EventRequest, _) => new PackedPayload(new byte[] { 11, 0, 0, 0, 4, 7 }),
      (CommandSet.Assembly, (byte) CmdAssembly.GetLocation) => new PackedPayload(Write(w => w.WriteString(packet.Arguments.Bytes[3] == 1 ? "http://localhost/_framework/App.dll" : "Gone.dll"))),
      _ => PackedPayload.Empty
    });
    var adapter = new WasmMonoCommandAdapter(messenger, new OutputFolderAssetResolver(FileSystemPath.Parse(Path.Combine(output, "App.dll"))));

    var version = await adapter.SendCommandAsync(new CommandPacket(1, CommandSet.VirtualMachine, (byte) CmdVirtualMachine.Version, PackedPayload.Empty));
    // The debugger gets the name with " (wasm-mini)" appended, and the trailing 99 is dropped.
    Assert.Equal(Write(w => { w.WriteString("mono (wasm-mini)"); w.WriteInt32(2); w.WriteInt32(61); }), version.Data.Bytes);

    var step = await adapter.SendCommandAsync(new CommandPacket(2, CommandSet.EventRequest, (byte) CmdEventRequest.Set, new PackedPayload(new byte[] { (byte) EventType.Step, 1 })));
    // The runtime replied 11,0,0,0,4,7. Removing the first and last bytes leaves 0,0,0,4.
    Assert.Equal(new byte[] { 0, 0, 0, 4 }, step.Data.Bytes);

    var blob = await adapter.SendCommandAsync(new CommandPacket(3, CommandSet.Assembly, (byte) CmdAssembly.GetMetadataBlob, new PackedPayload(new byte[] { 0, 0, 0, 1 })));
    // The messenger answers GetMetadataBlob with an empty payload, so the bytes 77, 90 can only
    // come from App.dll in the output folder. Assembly 1 is located through the runtime's URL
    // ending in App.dll.
    Assert.Equal(Write(w => w.WriteByteArray(new byte[] { 77, 90 }, 0, 2)), blob.Data.Bytes);
    // Assembly 2's location is Gone.dll, which is not in the output folder, so the command throws.
    await Assert.ThrowsAsync<WasmAssemblyMissingException>(() => adapter.SendCommandAsync(
      new CommandPacket(4, CommandSet.Assembly, (byte) CmdAssembly.GetLocation, new PackedPayload(new byte[] { 0, 0, 0, 2 }))));

    // An event of kind 18 is dropped (null comes back), while a step event is kept.
    Assert.Null(adapter.PatchEventPacket(new EventPacket(0, 0, 18, 0, Array.Empty<byte>()).ToBytes()));
    Assert.NotNull(adapter.PatchEventPacket(new EventPacket(0, 0, (byte) EventType.Step, 0, Array.Empty<byte>()).ToBytes()));
  }
}
