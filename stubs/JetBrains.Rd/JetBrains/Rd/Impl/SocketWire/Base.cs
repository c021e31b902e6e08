// Stands in for the protocol framework's socket wire base: sends frames over a TCP socket, keeps those sent before connecting, and reads incoming frames on its own thread.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Impl
{
  public static partial class SocketWire
  {
    public abstract class Base : WireBase
    {
      private readonly object mySendLock = new object();
      private readonly List<byte[]> myPending = new List<byte[]>();
      private Socket mySocket;

      protected Base(string name, Lifetime lifetime, IScheduler scheduler)
      {
        Name = name;
        Lifetime = lifetime;
        Scheduler = scheduler;
        Log = JetBrains.Diagnostics.Log.GetLog(GetType().FullName + "." + name);
        lifetime.OnTermination(() =>
        {
          lock (mySendLock) mySocket?.Dispose();
        });
      }

      public string Name { get; }

      protected Lifetime Lifetime { get; }

      protected IScheduler Scheduler { get; }

      protected ILog Log { get; }

      protected override void SendFrame(byte[] frame)
      {
        lock (mySendLock)
        {
          if (mySocket == null)
          {
            myPending.Add(frame);
            return;
          }
          try
          {
            mySocket.Send(frame);
          }
          catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
          {
            // Frames that fail to send are dropped here. The framework's socket wire keeps sent
            // frames until the other end acknowledges them and resends them after a reconnect.
            Log.Warn($"{Name}: message lost, {e.Message}");
          }
        }
      }

      /// <summary>Uses the connected socket until the other end closes it or the lifetime ends.</summary>
      protected void ReceiverProc(Socket socket)
      {
        lock (mySendLock)
        {
          mySocket = socket;
          try
          {
            foreach (var frame in myPending) socket.Send(frame);
          }
          catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
          {
            Log.Warn($"{Name}: messages lost, {e.Message}");
          }
          myPending.Clear();
        }
        Connected.Value = true;
        var header = new byte[4];
        try
        {
          while (Lifetime.IsAlive && Read(socket, header))
          {
            var message = new byte[BitConverter.ToInt32(header, 0)];
            if (!Read(socket, message)) break;
            Receive(message);
          }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
          Log.Verbose($"{Name}: connection closed, {e.Message}");
        }
        lock (mySendLock) mySocket = null;
        socket.Dispose();
        Connected.Value = false;
      }

      private static bool Read(Socket socket, byte[] buffer)
      {
        var offset = 0;
        while (offset < buffer.Length)
        {
          var read = socket.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
          if (read == 0) return false;
          offset += read;
        }
        return true;
      }

      protected void StartThread(ThreadStart body) => new Thread(body) { Name = Name, IsBackground = true }.Start();
    }
  }
}
