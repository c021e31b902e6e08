/*
 * Answers every frame query from a stored CorFrameSnapshotInfo rather than from a live debugger
 * frame, so a captured call stack can be inspected after the fact. Each snapshot frame keeps its
 * position in a CorSnapshotFramesTrace, and that trace resolves its caller and callee. The IL,
 * IL2, native and internal subclasses each expose the extra data their info type carries. Argument
 * and local lookups only check the index against the recorded counts and then hand back the shared
 * CorValueSnapshot.Instance. The physical adapter reads "this" from the recorded IL info instead
 * of asking the base implementation.
 */
using System;
using System.Collections.Generic;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Win32.CallStacks.Exceptions;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Values;

namespace Mono.Debugging.Win32.Snapshot
{
  public class CorFrameSnapshotPhysicalAdapter : CorFramePhysicalAdapter
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CorFrameSnapshotPhysicalAdapter>();

    public CorFrameSnapshotPhysicalAdapter(IStackFrame<ICorFrame> frame,
      IValueServicesFacade<ICorValue> valueServicesFacade, CorDebuggerSession session)
      : base(frame, valueServicesFacade, session)
    {
    }

    public override IValueReference<ICorValue> GetThis()
    {
      // A frame that is not a snapshot is logged as an error and handed to the base
      // implementation, so the adapter still answers for it.
      if (!(myFrame.Frame is CorFrameSnapshotBase corFrameSnapshot))
      {
        ourLogger.Error("Frame is expected to be instance of CorFrameSnapshotBase");
        return base.GetThis();
      }

      // Only IL snapshot infos carry a this value. Native and internal snapshots, or a null
      // ThisValue, report no this at all by returning null.
      if (!(corFrameSnapshot.SnapshotInfo is CorIlFrameSnapshotInfo il) || il.ThisValue == null) return null;
      // The recorded value and the frame are passed to CreateInvalidValueReference, which builds
      // the reference.
      return CorExceptionFramesValueProvider.CreateInvalidValueReference(il.ThisValue, myFrame);
    }
  }

  public abstract class CorFrameSnapshotBase : ICorFrame
  {
    public readonly CorFrameSnapshotInfo SnapshotInfo;
    private readonly CorSnapshotFramesTrace myFramesTrace;
    /// <summary>
    /// Position of this frame within myFramesTrace, which GetCalleeSafe and GetCallerSafe pass back
    /// to the trace to find the neighbouring frames.
    /// </summary>
    private readonly int myIndex;

    protected CorFrameSnapshotBase(CorFrameSnapshotInfo snapshotInfo, CorSnapshotFramesTrace framesTrace, int index)
    {
      SnapshotInfo = snapshotInfo;
      myFramesTrace = framesTrace;
      myIndex = index;
    }

    public ICorDebugFunction GetFunctionSafe()
    {
      return SnapshotInfo.Function;
    }

    public ICorDebugFunction GetFunction()
    {
      // GetFunctionSafe returns null when no function was recorded, and this strict variant turns
      // that null into an InvalidOperationException.
      return GetFunctionSafe() ?? throw new InvalidOperationException();
    }

    public uint GetFunctionTokenSafe()
    {
      return SnapshotInfo.FunctionToken;
    }

    public ICorDebugFrameEx.CorFrameType GetFrameType()
    {
      return SnapshotInfo.FrameType;
    }

    public ICorDebugFrame GetCorDebugFrame()
    {
      // A snapshot has no live ICorDebugFrame behind it, so callers of this method get null and
      // must handle it.
      return null;
    }

    public bool IsJustMyCodeFrame()
    {
      return SnapshotInfo.IsJustMyCodeFrame;
    }

    public ICorFrame GetCalleeSafe()
    {
      return myFramesTrace.GetCallee(myIndex);
    }

    public ICorFrame GetCallerSafe()
    {
      return myFramesTrace.GetCaller(myIndex);
    }

    /// <summary>
    /// Every snapshot frame reports true, which marks it as coming from an exception trace.
    /// </summary>
    public bool IsExceptionTrace => true;

    public bool Equals(ICorFrame other)
    {
      // Equality goes by the recorded infos alone, so two snapshot objects built from equal infos
      // are equal whatever their index. A frame that is not a snapshot is never equal to one.
      return other is CorFrameSnapshotBase b && SnapshotInfo.Equals(b.SnapshotInfo);
    }
  }

  public class CorIlFrameSnapshot : CorFrameSnapshotBase, ICorIlFrame
  {
    public CorIlFrameSnapshotInfo ILFrameSnapshotInfo { get; }

    public CorIlFrameSnapshot(CorIlFrameSnapshotInfo ilFrameSnapshotInfo, CorSnapshotFramesTrace corSnapshotFramesTrace,
      int index)
      : base(ilFrameSnapshotInfo, corSnapshotFramesTrace, index)
    {
      ILFrameSnapshotInfo = ilFrameSnapshotInfo;
    }

    /// <summary>
    /// The new modifier hides the base method with the IL-frame return type; it still returns null
    /// because no live frame exists.
    /// </summary>
    public new ICorDebugILFrame GetCorDebugFrame()
    {
      return null;
    }

    /// <summary>
    /// Throws InvalidOperationException when no IP mapping was recorded; GetIPAndMappingResultSafe
    /// returns the nullable value instead.
    /// </summary>
    public IpAndMappingResult GetIPAndMappingResult()
    {
      var ip = GetIPAndMappingResultSafe();
      if (!ip.HasValue)
      {
        throw new InvalidOperationException();
      }

      return ip.Value;
    }

    public IpAndMappingResult? GetIPAndMappingResultSafe()
    {
      return ILFrameSnapshotInfo.IPAndMappingResult;
    }

    public uint GetLocalsCount()
    {
      return (uint) ILFrameSnapshotInfo.Locals.Length;
    }

    public uint GetArgumentsCount()
    {
      return (uint) ILFrameSnapshotInfo.Arguments.Length;
    }

    public ICorValue GetArgument(int argumentIndex)
    {
      // The bound is the recorded argument count. For example, with 2 arguments recorded, indices
      // 0 and 1 pass and 2 throws ArgumentException.
      if (argumentIndex < 0 || argumentIndex >= GetArgumentsCount())
      {
        throw new ArgumentException(nameof(argumentIndex));
      }

      // Every valid index yields the same shared CorValueSnapshot.Instance; the entries in
      // Arguments are not consulted here.
      return CorValueSnapshot.Instance;
    }


    public ICorValue GetLocalVariable(int index)
    {
      // The bound is the length of the recorded Locals array, and the same shared instance is
      // returned for every valid index.
      if (index < 0 || index >= GetLocalsCount())
      {
        throw new ArgumentException(nameof(index));
      }

      return CorValueSnapshot.Instance;
    }
  }

  public class CorIlFrame2Snapshot : CorIlFrameSnapshot, ICorIlFrame2
  {
    private readonly CorIlFrame2SnapshotInfo mySnapshotInfo;

    public CorIlFrame2Snapshot(CorIlFrame2SnapshotInfo snapshotInfo, CorSnapshotFramesTrace framesTrace, int index)
      : base(snapshotInfo, framesTrace, index)
    {
      mySnapshotInfo = snapshotInfo;
    }

    public IList<ICorDebugType> EnumerateTypeParameters()
    {
      // Returns the recorded array itself, typed as an IList.
      return mySnapshotInfo.TypeParameters;
    }
  }

  public class CorNativeFrameSnapshot : CorFrameSnapshotBase, ICorNativeFrame
  {
    private readonly CorNativeFrameSnapshotInfo mySnapshotInfo;

    public CorNativeFrameSnapshot(CorNativeFrameSnapshotInfo snapshotInfo, CorSnapshotFramesTrace framesTrace, int index)
      : base(snapshotInfo, framesTrace, index)
    {
      mySnapshotInfo = snapshotInfo;
    }

    public uint GetIP()
    {
      // The instruction pointer recorded when the snapshot was taken.
      return mySnapshotInfo.IP;
    }
  }

  public class CorInternalFrameSnapshot : CorFrameSnapshotBase, ICorInternalFrame
  {
    private readonly CorInternalFrameSnapshotInfo mySnapshotInfo;

    public CorInternalFrameSnapshot(CorInternalFrameSnapshotInfo snapshotInfo, CorSnapshotFramesTrace framesTrace,
      int index)
      : base(snapshotInfo, framesTrace, index)
    {
      mySnapshotInfo = snapshotInfo;
    }

    public CorDebugInternalFrameType GetInternalFrameType()
    {
      return mySnapshotInfo.InternalFrameType;
    }
  }
}
