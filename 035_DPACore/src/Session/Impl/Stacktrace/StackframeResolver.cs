/*
 * Maps a sampled instruction pointer to the managed method loaded at that address, then maps the
 * native offset to an IL offset and a source sequence point. Method load events fill an address
 * map of code ranges, each tagged with a call tree node and a managed method index. Resolution
 * falls back to partial frames (no sequence point, or IL offset -1) when a step's data is missing.
 */
using JetBrains.Annotations;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model.Session;
using DPA.Core.Session.Metadata;
using JetBrains.Common.Util.Collections;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
namespace DPA.Core.Session.Impl.Stacktrace
{
  public class StackframeResolver : IStackframeResolver
  {
    [NotNull]
    private readonly ISessionMethods mySessionMethods;
    private readonly AddressResolveMap myAddressResolveMap = new AddressResolveMap();
    private static readonly ILogger ourLogger = Logger.GetLogger(typeof(StackframeResolver));
    /// <summary>
    /// Subscribes to method load events for the lifetime; addresses can only be resolved for
    /// methods whose load event has already arrived.
    /// </summary>
    public StackframeResolver(Lifetime lifetime, [NotNull] IClrEvents clrDataProvider, [NotNull] ISessionMethods sessionMethods)
    {
      mySessionMethods = sessionMethods;
      clrDataProvider.OnMethodLoad.Advise(lifetime, OnMethodLoad);
    }
    public NativeRuntimeStackFrame? ResolveByInstructionPointer(ulong instructionPointer, int callTreeNodeIndex)
    {
      AddressResolveMap.Interval interval;
      // The lookup is scoped by call tree node as well as address. Example: a range starting at
      // 0x1000 and an instruction pointer of 0x1010 give native offset 16.
      if (!myAddressResolveMap.TryGetInterval(instructionPointer, (uint) callTreeNodeIndex, out interval))
        return null;
      return new NativeRuntimeStackFrame(interval.Value, (int) (instructionPointer - interval.Start));
    }
    public RuntimeStackFrame ResolveStackFrame(NativeRuntimeStackFrame frame)
    {
      // A native offset of -1 means no offset is known, so only the method is reported.
      if (frame.NativeOffset == -1)
      {
        return new RuntimeStackFrame(frame.ManagedMethodIndex, null, -1);
      }
      ILToNativeMap ilToNativeMap;
      if (!mySessionMethods.TryGetILToNativeMap(frame.ManagedMethodIndex, out ilToNativeMap))
      {
        return new RuntimeStackFrame(frame.ManagedMethodIndex, null, -1);
      }
      int ilOffset;
      int? exactOffset;
      bool isStackTransition;
      if (!ilToNativeMap.TryGetIlOffset(frame.NativeOffset, out ilOffset, out exactOffset, out isStackTransition))
      {
        return new RuntimeStackFrame(frame.ManagedMethodIndex, null, -1);
      }
      SequencePoint[] sequencePoints;
      if (!mySessionMethods.TryGetSequencePoints(frame.ManagedMethodIndex, out sequencePoints))
      {
        // Without sequence points the frame keeps the IL offset but has no source location.
        return new RuntimeStackFrame(frame.ManagedMethodIndex, null, ilOffset);
      }
      var sequencePoint = SequencePointHelper.GetSequencePoint(sequencePoints, ilOffset, exactOffset, isStackTransition);
      // The extra logging only runs at TRACE level, so normal resolution does not pay for it.
      if (ourLogger.IsEnabled(LoggingLevel.TRACE))
      {
        mySessionMethods.LogStackFrameResolveInfo(frame.ManagedMethodIndex, frame.NativeOffset, ilOffset, exactOffset, isStackTransition, sequencePoint);
      }
      return
        new RuntimeStackFrame(frame.ManagedMethodIndex, sequencePoint, ilOffset);
    }
    private void OnMethodLoad(MethodLoad methodLoad)
    {
      // Size is stored as uint and the call tree node reference is stored with the range, matching
      // the node-scoped lookup in ResolveByInstructionPointer.
      myAddressResolveMap.Insert(methodLoad.StartAddress, (uint) methodLoad.Size, methodLoad.CallTreeNodeReference, methodLoad.ManagedMethodIndex);
    }
  }
}
