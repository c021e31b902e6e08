// Stands in for the protocol framework's socket wire server: listens on 127.0.0.1 (port 0 picks a free one) and serves one client at a time.
using System.Net;
using System.Net.Sockets;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Impl
{
  public static partial class SocketWire
  {
    public class Server : Base
    {
      public Server(Lifetime lifetime, IScheduler scheduler, IPEndPoint endPoint = null, string name = "ServerSocket")
        : base(name, lifetime, scheduler)
      {
        var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        listener.Bind(endPoint ?? new IPEndPoint(IPAddress.Loopback, 0));
        listener.Listen(1);
        Port = ((IPEndPoint)listener.LocalEndPoint).Port;
        lifetime.OnTermination(listener);
        StartThread(() =>
        {
          while (lifetime.IsAlive)
          {
            Socket socket;
            try
            {
              socket = listener.Accept();
            }
            catch (SocketException)
            {
              return;
            }
            socket.NoDelay = true;
            ReceiverProc(socket);
          }
        });
      }

      public int Port { get; }
    }
  }
}
