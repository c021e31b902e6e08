/*
 * Reads .NET runtime rundown events from a memory-mapped timeline section and matches each
 * method's verbose start event with its IL-to-native offset map by runtime MethodID. A caller
 * invokes ReadEvents repeatedly, and each call drives ReadEvent over the shared section reader. A
 * call stops at the batch limit, on cancellation, when the reader runs dry, or at the
 * rundown-complete event. Two dictionaries hold whichever half of a pair arrived first, and each
 * completed pair is published as MethodOffsets through the injected CLR events sink.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.DataCollector.Dal.V2.DotNetRundown;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Annotations;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.Metadata;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.DalInterface.Timeline;
using JetBrains.Lifetimes;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_DotNETRuntimeRundown.V16;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataSessionScope
{
  [UsedImplicitly]
  public class DotNetRundownProcessor
  {
    /// <summary>
    /// Throws on a null clrEvents. The reader is bound to the given lifetime and to the section
    /// injected for the rundown timeline type. The sublogger name joins the fixed "ClrDataProvider"
    /// prefix with the session id.
    /// </summary>
    public DotNetRundownProcessor(
      MediatorSessionId mediatorSessionId,
      [NotNull] IClrEvents clrEvents,
      [Inject(TimelineSectionTypes.DotnetRuntimeRundown)]
      IMemoryMappedSection section,
      Lifetime lifetime)
    {
      myClrEvents = clrEvents ?? throw new ArgumentNullException(nameof(clrEvents));
      myReader = new SectionParserStreamReader<OneEventBuffer, Parser>(lifetime, section);
      myLogger = ourLogger.GetSublogger(
        string.Format("{0}_{1}", "ClrDataProvider", (object) mediatorSessionId));
    }

    /// <summary>
    /// Caps the events handled by one ReadEvents call, so a call returns MoreEvents after 1000
    /// handled events even when the section holds more.
    /// </summary>
    private const int EventsPerTask = 1000;

    /// <summary>
    /// NoEvents and Finished from ReadEvent are passed straight back. Otherwise MoreEvents is
    /// returned after 1000 events or on cancellation. Cancellation is checked only between events,
    /// and the caller cannot tell it apart from a full batch.
    /// </summary>
    public SectionReadStatus ReadEvents(CancellationToken cancellationToken)
    {
      var i = 0;
      while (i < EventsPerTask && !cancellationToken.IsCancellationRequested)
      {
        switch (ReadEvent())
        {
          case SectionReadStatus.NoEvents:
            return SectionReadStatus.NoEvents;
          case SectionReadStatus.Finished:
            return SectionReadStatus.Finished;
        }

        ++i;
      }

      return SectionReadStatus.MoreEvents;
    }

    /// <summary>
    /// Each loop pass either returns or throws, so one call handles at most one event. Every listed
    /// id except the completion event ends in the StackWalk case and returns MoreEvents. Any other
    /// id throws ArgumentOutOfRangeException.
    /// </summary>
    private SectionReadStatus ReadEvent()
    {
      while (myReader.TryReadNextEvent())
      {
        EventId eventId = myReader.Buffer.EventId;
        ourLogger.Trace($"{myReader.Buffer.EventId}");
        switch (eventId)
        {
          // The completion event ends the rundown, and ReadEvents hands Finished to its caller.
          case EventId.CLRMethodRundownDCStartCompleteId4V1:
            myLogger.Trace("CompleteRundown event arrived. Stop processing rundown");
            return SectionReadStatus.Finished;
          case EventId.CLRMethodRundownDCStartInitId5V1:
            myLogger.Trace("InitRundown event arrived. Start reading rundown");
            goto case EventId.StackWalk;
          case EventId.CLRMethodRundownMethodDCStartVerboseId3:
          {
            // The managed method index is the index of the FunctionUID built from the event's
            // ModuleID field, cast through uint to int.
            var managedMethodIndex =
              (int) (uint) FunctionUID.Create(myReader.Buffer.CLRMethodRundownMethodDCStartVerboseId3.ModuleID).Index;
            myLogger.Trace(
              $"CLRMethodRundownMethodDCStartVerboseId3: {myReader.Buffer.CLRMethodRundownMethodDCStartVerboseId3.MethodID} -> {managedMethodIndex}");
            MethodOffsets result;
            // If the offset map for this MethodID came first, it was stored with index 0. The
            // entry is removed and published with the real index set through a with-expression.
            if (myUnresolvedMethodOffsets.Remove(myReader.Buffer.CLRMethodRundownMethodDCStartVerboseId3.MethodID,
              out result))
            {
              myClrEvents.OnMethodOffsets.Fire(result with {ManagedMethodIndex = managedMethodIndex});
              goto case EventId.StackWalk;
            }

            // Otherwise the index waits for its offset map. A second verbose event for the same
            // MethodID overwrites the waiting index.
            myRuntimeMethodId2ManagedMethodIndex[
              myReader.Buffer.CLRMethodRundownMethodDCStartVerboseId3.MethodID] = managedMethodIndex;
            goto case EventId.StackWalk;
          }
          case EventId.CLRMethodRundownMethodDCStartILToNativeMapId1:
          {
            var methodId = myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId1.MethodID;
            myLogger.Trace($"CLRMethodRundownMethodDCStartILToNativeMapId1: {methodId}");
            // A waiting index means the verbose event came first. Removing it ensures the pair is
            // published only once.
            if (myRuntimeMethodId2ManagedMethodIndex.Remove(methodId, out var managedMethodIndex))
            {
              myClrEvents.OnMethodOffsets.Fire(new MethodOffsets(managedMethodIndex,
                Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId1.ILOffsets,
                  (Converter<uint, int>) (item => (int) item)),
                Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId1.NativeOffsets,
                  (Converter<uint, int>) (item => (int) item))));
              goto case EventId.StackWalk;
            }

            // Index 0 is a placeholder, replaced when the verbose event for this MethodID arrives.
            // A repeated map overwrites the stored offsets.
            myUnresolvedMethodOffsets[methodId] = new MethodOffsets(0,
              Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId1.ILOffsets,
                (Converter<uint, int>) (item => (int) item)),
              Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId1.NativeOffsets,
                (Converter<uint, int>) (item => (int) item)));
            goto case EventId.StackWalk;
          }
          // Handled exactly like the Id1 map event, but reads the V1 payload.
          case EventId.CLRMethodRundownMethodDCStartILToNativeMapId2V1:
          {
            var methodId = myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1.MethodID;
            myLogger.Trace($"CLRMethodRundownMethodDCStartILToNativeMapId2V1: {methodId}");
            if (myRuntimeMethodId2ManagedMethodIndex.Remove(methodId, out var managedMethodIndex))
            {
              myClrEvents.OnMethodOffsets.Fire(new MethodOffsets(managedMethodIndex,
                Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1.ILOffsets,
                  (Converter<uint, int>) (item => (int) item)),
                Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1.NativeOffsets,
                  (Converter<uint, int>) (item => (int) item))));
              goto case EventId.StackWalk;
            }

            myUnresolvedMethodOffsets[methodId] = new MethodOffsets(0,
              Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1.ILOffsets,
                (Converter<uint, int>) (item => (int) item)),
              Array.ConvertAll(myReader.Buffer.CLRMethodRundownMethodDCStartILToNativeMapId2V1.NativeOffsets,
                (Converter<uint, int>) (item => (int) item)));
            goto case EventId.StackWalk;
          }
          // Shared exit for handled events. StackWalk itself carries no data used here.
          case EventId.StackWalk:
            return SectionReadStatus.MoreEvents;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      // Reached only when the reader had no next event at the start of this call.
      myLogger.Trace("No events arrived");
      return SectionReadStatus.NoEvents;
    }

    /// <summary>
    /// Managed method indexes from verbose events, keyed by runtime MethodID, waiting for their
    /// offset map. Entries are removed only when paired.
    /// </summary>
    private readonly Dictionary<ulong, int> myRuntimeMethodId2ManagedMethodIndex = new();
    /// <summary>
    /// Offset maps keyed by MethodID, waiting for their verbose event. Entries are removed only
    /// when paired.
    /// </summary>
    private readonly Dictionary<ulong, MethodOffsets> myUnresolvedMethodOffsets = new();

    private readonly IClrEvents myClrEvents;
    private readonly SectionParserStreamReader<OneEventBuffer, Parser> myReader;
    private readonly ILogger myLogger;
    private static readonly ILogger ourLogger = Logger.GetLogger<DotNetRundownProcessor>();
  }
}
