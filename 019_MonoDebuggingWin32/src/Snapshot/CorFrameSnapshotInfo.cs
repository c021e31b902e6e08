/*
 * Holds what was captured for one frame of a snapshot stack, kept in read-only properties. The
 * base record holds the function, its token, the frame type and the Just My Code flag. Subclasses
 * add the IL position with locals, arguments and this; the generic type parameters; the native IP;
 * or the internal frame type. Equality compares a chosen set of fields per type, and
 * CorFrameSnapshotBase.Equals relies on it to decide whether two snapshot frames match.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.Snapshot
{
  public abstract class CorFrameSnapshotInfo : IEquatable<CorFrameSnapshotInfo>
  {
    /// <summary>
    /// The function may be null. The token is stored separately, so it remains available when no
    /// function object was captured.
    /// </summary>
    protected CorFrameSnapshotInfo([CanBeNull] ICorDebugFunction function, uint functionToken,
      ICorDebugFrameEx.CorFrameType frameType, bool isJustMyCodeFrame)
    {
      Function = function;
      FunctionToken = functionToken;
      FrameType = frameType;
      IsJustMyCodeFrame = isJustMyCodeFrame;
    }

    [CanBeNull]
    public ICorDebugFunction Function { get; }

    public uint FunctionToken { get; }

    public ICorDebugFrameEx.CorFrameType FrameType { get; }

    public bool IsJustMyCodeFrame { get; }

    public virtual bool Equals(CorFrameSnapshotInfo other)
    {
      // The GetType check keeps infos of different concrete types apart even when their common
      // fields match. Function is compared with object.Equals, so two null functions count as
      // equal.
      return other != null &&
             GetType() == other.GetType() &&
             Equals(Function, other.Function) &&
             FunctionToken == other.FunctionToken &&
             FrameType == other.FrameType &&
             IsJustMyCodeFrame == other.IsJustMyCodeFrame;
    }
  }

  public class CorIlFrameSnapshotInfo : CorFrameSnapshotInfo
  {
    public CorIlFrameSnapshotInfo(IpAndMappingResult? ipAndMappingResult, SnapshotValueInfo[] locals,
      SnapshotValueInfo[] arguments, SnapshotValueInfo thisValue,
      ICorDebugFunction function, uint functionToken, ICorDebugFrameEx.CorFrameType frameType, bool isJustMyCodeFrame)
      : base(function, functionToken, frameType, isJustMyCodeFrame)
    {
      IPAndMappingResult = ipAndMappingResult;
      Locals = locals;
      Arguments = arguments;
      ThisValue = thisValue;
    }

    public IpAndMappingResult? IPAndMappingResult { get; }

    public SnapshotValueInfo[] Locals { get; }

    public SnapshotValueInfo[] Arguments { get; }

    public SnapshotValueInfo ThisValue { get; }

    public override bool Equals(CorFrameSnapshotInfo other)
    {
      // Only the IP mapping is added to the comparison. Locals, Arguments and ThisValue are not
      // compared, so two IL infos at the same position with different recorded values are equal.
      return base.Equals(other) &&
             other is CorIlFrameSnapshotInfo il &&
             Equals(IPAndMappingResult, il.IPAndMappingResult);
    }
  }

  public class CorIlFrame2SnapshotInfo : CorIlFrameSnapshotInfo
  {
    /// <summary>
    /// CorIlFrame2SnapshotInfo adds no Equals override, so its type parameters are not compared.
    /// The GetType check in the base still separates it from a plain IL info.
    /// </summary>
    public CorIlFrame2SnapshotInfo([NotNull] ICorDebugType[] typeParameters, IpAndMappingResult? ipAndMappingResult,
      SnapshotValueInfo[] locals, SnapshotValueInfo[] arguments, SnapshotValueInfo thisValue,
      ICorDebugFunction function, uint functionToken, ICorDebugFrameEx.CorFrameType frameType, bool isJustMyCodeFrame)
      : base(ipAndMappingResult, locals, arguments, thisValue, function, functionToken, frameType, isJustMyCodeFrame)
    {
      TypeParameters = typeParameters;
    }

    [NotNull]
    public ICorDebugType[] TypeParameters { get; }
  }

  public class CorNativeFrameSnapshotInfo : CorFrameSnapshotInfo
  {
    public CorNativeFrameSnapshotInfo(uint ip, ICorDebugFunction function, uint functionToken,
      ICorDebugFrameEx.CorFrameType frameType,
      bool isJustMyCodeFrame)
      : base(function, functionToken, frameType, isJustMyCodeFrame)
    {
      IP = ip;
    }

    public uint IP { get; }

    public override bool Equals(CorFrameSnapshotInfo other)
    {
      // Native infos also need the same IP. For example, two infos that differ only in IP, say
      // 0x10 and 0x14, are not equal.
      return base.Equals(other) && other is CorNativeFrameSnapshotInfo ni && IP == ni.IP;
    }
  }

  public class CorInternalFrameSnapshotInfo : CorFrameSnapshotInfo
  {
    public CorInternalFrameSnapshotInfo(
      CorDebugInternalFrameType internalFrameType,
      ICorDebugFunction function, uint functionToken,
      ICorDebugFrameEx.CorFrameType frameType, bool isJustMyCodeFrame)
      : base(function, functionToken, frameType, isJustMyCodeFrame)
    {
      InternalFrameType = internalFrameType;
    }

    public CorDebugInternalFrameType InternalFrameType { get; }

    public override bool Equals(CorFrameSnapshotInfo other)
    {
      // Internal infos also need the same internal frame type.
      return base.Equals(other) && other is CorInternalFrameSnapshotInfo ii &&
             InternalFrameType == ii.InternalFrameType;
    }
  }
}
