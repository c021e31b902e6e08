/*
 * Connects a named pipe pair inside this process and runs AsyncEtwCollectorProtocol on the client
 * end. It then writes a raw packet to the server end whose correlation id matches no request. The
 * test checks that the packet still reaches the data receiver with its answer and body intact.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using DPA.Core.DataCollector.Etw;
using JetBrains.Lifetimes;

namespace DPA.Core.Tests
{
  public class AsyncEtwCollectorProtocolTests
  {
    [Fact]
    public async Task DataThatNoRequestWaitsForReachesTheDataReceiver()
    {
      using var definition = new LifetimeDefinition();
      // A fresh name per run keeps concurrent runs from sharing a pipe.
      var name = $"dpa-test-{Guid.NewGuid():N}";
      using var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
      using var client = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
      // Both ends connect before the protocol starts reading.
      await Task.WhenAll(server.WaitForConnectionAsync(), client.ConnectAsync());

      var received = new TaskCompletionSource<Response>();
      var protocol = new AsyncEtwCollectorProtocol(definition.Lifetime, client, false);
      protocol.SetDataReceiver(received.SetResult);
      _ = protocol.Start();

      // The collector's packet: correlation id no request has, answer Ok, body length, body.
      var writer = new BinaryWriter(server);
      writer.Write(777);
      writer.Write((byte) 1);
      writer.Write(3);
      writer.Write(new byte[] { 7, 8, 9 });
      writer.Flush();

      // The 10-second bound makes a lost packet fail the test instead of hanging it.
      var response = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
      Assert.Equal(1, response.Answer);
      Assert.Equal(new byte[] { 7, 8, 9 }, response.Body);
    }
  }
}
