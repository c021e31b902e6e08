/*
 * Defines the event ids and payloads of a SQL client provider, in which every payload is a single
 * message string. The enum's declaration order does not follow its numeric values:
 * CorrelationTraceId5 comes first with value 5. Any mapping from raw ids must therefore use the
 * numbers and not the positions.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Data_SqlClient_EventSource.V16
{
  public enum EventId : byte
  {
    StackWalk = 0,
    CorrelationTraceId5 = 5,
    TraceId1 = 1,
    ScopeStartId2 = 2,
    ScopeStopId3 = 3,
    PoolerScopeStartId4 = 4,
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct CorrelationTraceId5 {
    public string message;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct PoolerScopeStartId4 {
    public string message;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ScopeStartId2 {
    public string message;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct ScopeStopId3 {
    public string message;
  }

  [StructLayout(LayoutKind.Sequential, Pack=1)]
  public struct TraceId1 {
    public string message;
  }
}
