using System;
using System.Buffers.Binary;
using System.IO;
using System.Threading.Tasks;
using Mono.Debugging.Soft.Packets;
using Mono.Debugging.Soft.Packets.Commands;
using Mono.Debugging.Soft.Packets.Events;
using JetBrains.Debugger.BrowserHub.Exceptions;
using JetBrains.Debugger.BrowserHub.Messaging;
using JetBrains.Debugger.BrowserHub.StaticWebAssets;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Debugger.BrowserHub.Js;

public class WasmMonoCommandAdapter
{
    /// <summary>
    /// A pipe back to mono-soft-dbg agent
    /// </summary>
    private IWasmMonoMessenger myMessenger;

    /// <summary>
    /// Class responsible for implementing .NET assemblies resolution algorithm to imitate
    /// local deployment scenarios.
    /// </summary>
    private IAssetResolver myAssetResolver;

    private readonly ILogger myLogger;

    /// <summary>
    /// WasmMonoCommandAdapter is responsible for handling both sending and receiving messages to\from
    /// mono debuggee.
    /// </summary>
    /// <param name="messenger">
    /// Instance of <inheritdoc cref="IWasmMonoMessenger"/> interface that
    /// provides the way to communicate with debuggee via agent.
    /// </param>
    public WasmMonoCommandAdapter(IWasmMonoMessenger messenger, IAssetResolver assetResolver)
    {
        myMessenger = messenger;
        myAssetResolver = assetResolver;
        myLogger = Logger.GetLogger<WasmMonoCommandAdapter>();
    }

    public byte[] PatchEventPacket(byte[] eventPayload)
    {
        // Byte 16 is taken as the event kind, so the payload is assumed to hold at least 17 bytes;
        // a shorter array throws IndexOutOfRangeException.
        var eventKind = eventPayload[16];
        // Events of kind 18 or 19 are dropped: a null return means the caller must not forward
        // this packet.
        if (eventKind is 18 or 19)
        {
            return null;
        }

        return eventPayload;
    }

    public async Task<ReplyPacket> SendCommandAsync(CommandPacket packet)
    {
        // VM Exit is answered locally with an empty success reply and never reaches the
        // browser-hosted runtime.
        if (packet.CommandSet == CommandSet.VirtualMachine && packet.Command == (byte)CmdVirtualMachine.Exit)
        {
            return new ReplyPacket(packet.Id, 0, PackedPayload.Empty);
        }

        // GetMetadataBlob is served from disk: the adapter asks for the assembly location, which
        // passes through PatchAssemblyGetLocation and yields a local file path, then returns that
        // file's bytes.
        if (packet.CommandSet == CommandSet.Assembly && packet.Command == (byte)CmdAssembly.GetMetadataBlob)
        {
            PackedPayload payload = packet.Arguments;
            using var ms = new MemoryStream(payload.Bytes);
            using var reader = new SoftPacketReader(ms);

            // The first 4 bytes of the arguments are the assembly id; the follow-up GetLocation
            // request reuses the original packet id, so the reply is built under the id the
            // debugger expects.
            var commandPacket = new CommandPacket(packet.Id, CommandSet.Assembly, (byte)CmdAssembly.GetLocation,
                new PackedPayload(reader.ReadBytes(4)));
            
            // The id is read with BitConverter, which is little-endian on the usual hosts, and
            // reversed because the wire order is big-endian; bytes 00 00 00 05 log as 5.
            myLogger.Info($"Recieved metadata blob request for assembly {BinaryPrimitives.ReverseEndianness(BitConverter.ToInt32(commandPacket.Arguments.Bytes, 0))}");
            // This recursive call takes the general path, so the location reply is rewritten into
            // a resolved path, or WasmAssemblyMissingException propagates when the file is absent.
            var assembliesLocationRequest = 
                await SendCommandAsync(commandPacket).ConfigureAwait(false);

            if (assembliesLocationRequest.ErrorCode != 0)
            {
                myLogger.Error($"Recieved error while retreiving assembly location: {assembliesLocationRequest.ErrorCode}");
                // The error code from the location lookup is handed back unchanged, with an empty
                // payload.
                return new ReplyPacket(packet.Id, assembliesLocationRequest.ErrorCode,
                    PackedPayload.Empty);
            }

            var data = assembliesLocationRequest.Data;
            
            using var dataStream = new MemoryStream(data.Bytes);
            {
                using var dataReader = new SoftPacketReader(dataStream);
                var realPath = dataReader.ReadString();
                
                myLogger.Info($"Assembly real path: {realPath}");
                // Exceptions from reading the file are not caught here and propagate to the
                // caller.
                var blob = await File.ReadAllBytesAsync(realPath);
                
                myLogger.Info($"Read {blob.Length} bytes from filesystem.");
                using var blobStream = new MemoryStream();
                using var writer = new SoftPacketWriter(blobStream);
                {
                    // The blob is written as a length-prefixed byte array, the form the debugger
                    // expects for a metadata blob.
                    writer.WriteByteArray(blob, 0, blob.Length);

                    myLogger.Info("Returning back read metadata blob...");
            
                    var newData = new byte[writer.Length];
                    writer.SaveTo(newData, 0, newData.Length);
                    var pkt = new ReplyPacket(packet.Id, (ushort) 0, 
                        new PackedPayload(newData));
                    return pkt;
                }
            }
        }
        
        // pack the packet into fitting format
        // cause of our implementation we have only one message format
        // allowed to send, and so we just pipe our packets into it.
        packet = PatchCommandPacket(packet);
        
        // await reply
        var reply = await myMessenger.SendToMonoAsync(packet).ConfigureAwait(false);

        // returned packet can be different
        return PatchReplyPacket(packet, reply);
    }

    /// <summary>
    /// Replaces <see cref="CommandPacket.Arguments"/> with cut off portion of raw
    /// byte array that excludes commandId payload part when command set and command
    /// are VM Invoke Method as for our implementation all messages pack commandId.
    /// </summary>
    /// <param name="packet">Initial packet that needs to be patched</param>
    /// <returns>Patched packet of itself if there is no need in patching</returns>
    private CommandPacket PatchCommandPacket(CommandPacket packet)
    {
        // Both local functions copy the packet, which works as a patch only if CommandPacket is a
        // value type; otherwise the caller's packet is mutated.
        CommandPacket PatchVmInvokeMethod()
        {
            PackedPayload payload = packet.Arguments;
            
            using var ms = new MemoryStream(payload.Bytes);
            using var reader = new SoftPacketReader(ms);
            
            // First 4 bytes is type ID of our containing klass
            reader.ReadInt32();
            // Second 4 bytes is commandId. We don't need it.
            reader.ReadInt32();

            // We think we read everything fine, and since we
            // already read first 8 bytes we can hope that
            // .NET XS Bcl runtime won't decide otherwise.
            var patchedPayloadBytes = reader.ReadBytes(payload.Bytes.Length - 8);
            var patchedPacket = packet;
            patchedPacket.Arguments = new(patchedPayloadBytes);
            return patchedPacket;
        }

        CommandPacket PatchEventRequestSet()
        {
            PackedPayload payload = packet.Arguments;
            using var ms = new MemoryStream(payload.Bytes);
            using var reader = new SoftPacketReader(ms);
            
            // The event kind is kept so the same byte order can be rebuilt and so PatchReplyPacket
            // can inspect it later.
            var kind = reader.ReadByte();

            // Skip our fake byte
            // Used to force vm-dbg side to execute OnEvent* callback
            reader.ReadByte();
            // patched packet
            var patchedPayloadBytes = reader.ReadBytes(payload.Bytes.Length - 2);
            
            using var outputStream = new MemoryStream();
            using var writer = new SoftPacketWriter(outputStream);
            writer.WriteByte(kind);
            // Reset our fake byte
            writer.WriteByte(0);
            // The byte count is length - 2 because two bytes, the kind and the fake byte, were
            // already consumed.
            writer.WriteBytes(patchedPayloadBytes, 0, patchedPayloadBytes.Length);
            var newData = new byte[writer.Length];
            writer.SaveTo(newData, 0, newData.Length);

            var patchedPacket = packet;
            patchedPacket.Arguments = new(newData);
            return patchedPacket;
        }
        
        // Any command other than InvokeMethod and EventRequest.Set passes through unchanged.
        return ((packet.CommandSet, packet.Command)) switch
        {
            (CommandSet.VirtualMachine, (byte) CmdVirtualMachine.InvokeMethod) => PatchVmInvokeMethod(),
            (CommandSet.EventRequest, (byte) CmdEventRequest.Set) => PatchEventRequestSet(),
            _ => packet
        };
    }
    
    private ReplyPacket PatchReplyPacket(CommandPacket sentPacket, ReplyPacket packet)
    {
        // Only the version string, major and minor are read back; anything after them in the reply
        // is dropped.
        ReplyPacket PatchVmVersion()
        {
            PackedPayload data = packet.Data;
            using var ms = new MemoryStream(data.Bytes);
            using var reader = new SoftPacketReader(ms);
            var vmVersion = reader.ReadString();
            var major = reader.ReadInt32();
            var minor = reader.ReadInt32();

            // add suffix in order to distinguish our implementation
            // works in debug logs.
            using var outputStream = new MemoryStream();
            using var writer = new SoftPacketWriter(outputStream);
            writer.WriteString(vmVersion + " (wasm-mini)");
            writer.WriteInt32(major);
            writer.WriteInt32(minor);

            var newData = new byte[writer.Length];
            writer.SaveTo(newData, 0, newData.Length);

            var patchedPkt = packet;
            patchedPkt.Data = new(newData);
            return patchedPkt;
        }

        ReplyPacket PatchAssemblyGetLocation()
        {
            using var ms = new MemoryStream(packet.Data.Bytes);
            using var reader = new SoftPacketReader(ms);
            var location = reader.ReadString();

            // The dynamic-methods pseudo-assembly has no file, so its reply is returned unchanged
            // and never resolved.
            if (location.Trim().Equals("Anonymously Hosted DynamicMethods Assembly"))
            {
                return packet;
            }
            
            var assemblyPath = myAssetResolver.ResolveAssemblyLocation(location);
            // A location that does not resolve to an existing local file makes the whole command
            // fail with an exception instead of an error reply.
            if (!assemblyPath.ExistsFile)
            {
                throw new WasmAssemblyMissingException(assemblyPath.FullPath);
            }
            
            using var outputStream = new MemoryStream();
            using var writer = new SoftPacketWriter(outputStream);
            writer.WriteString(assemblyPath.FullPath);

            var newData = new byte[writer.Length];
            writer.SaveTo(newData, 0, newData.Length);

            var patchedPacket = packet;
            // The reply id is forced to the sent packet's id so it matches the pending request.
            patchedPacket.Id = sentPacket.Id;
            patchedPacket.Data = new(newData);

            return patchedPacket;
        }

        ReplyPacket PatchEventRequestSet()
        {
            // The reply is patched only for Step requests; the kind is read from the arguments as
            // sent, after PatchEventRequestSet has rewritten them.
            using var ms = new MemoryStream(sentPacket.Arguments.Bytes);
            using (var argumentsReader = new SoftPacketReader(ms))
            {
                var kind = argumentsReader.ReadByte();
                if (kind != ((byte) EventType.Step))
                {
                    return packet;
                }
            }

            using var replyStream = new MemoryStream(packet.Data.Bytes);
            using var replyReader = new SoftPacketReader(replyStream);
            // For Step replies a leading byte is skipped and only the next 4 bytes, the request
            // id, are kept; any further data is discarded.
            replyReader.ReadByte();
            var patchedData = replyReader.ReadBytes(4);

            var patchedPacket = packet;
            patchedPacket.Data = new(patchedData);
            return patchedPacket;
        }

        return ((sentPacket.CommandSet, sentPacket.Command)) switch
        {
            (CommandSet.VirtualMachine, (byte) CmdVirtualMachine.Version) => PatchVmVersion(),
            (CommandSet.Assembly, (byte) CmdAssembly.GetLocation) => PatchAssemblyGetLocation(),
            (CommandSet.EventRequest, (byte) CmdEventRequest.Set) => PatchEventRequestSet(),
            _ => packet
        };
    }
}
