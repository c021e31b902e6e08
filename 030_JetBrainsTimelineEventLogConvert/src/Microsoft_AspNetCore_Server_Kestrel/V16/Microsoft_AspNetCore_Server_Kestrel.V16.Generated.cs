/*
 * Defines the event ids and payloads of a web server's connection and request events. Connection
 * start and stop are linked through connectionId. Request start and stop carry both connectionId
 * and requestId, so each request can be tied to its connection. The request start payload holds
 * the path, and the stop payload holds the method.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_AspNetCore_Server_Kestrel.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    ConnectionStartId1 = 1,
    ConnectionStopStopId2 = 2,
    RequestStartId3 = 3,
    RequestStopStopId4 = 4,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ConnectionStartId1 {
    public string connectionId;

    public string localEndPoint;

    public string remoteEndPoint;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ConnectionStopStopId2 {
    public string connectionId;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct RequestStartId3 {
    public string connectionId;

    public string requestId;

    public string path;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct RequestStopStopId4 {
    public string connectionId;

    public string requestId;

    public string method;
  }
}
