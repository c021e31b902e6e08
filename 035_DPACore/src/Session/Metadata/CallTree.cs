/*
 * Turns call-tree node indices into runtime stack traces, and builds one-frame traces for managed
 * method indices. Nodes are read through myCallTreeReader, which is assigned only when the
 * sections' SectionsLoaded signal fires, so resolution needs that to have happened.
 * ResolveStackTrace alternates GetStackFrame and GetParent to climb from a node toward node 0, and
 * every stage memoizes its results per index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Diagnostics;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;

namespace DPA.Core.Session.Metadata
{
  [UsedImplicitly]
  public class CallTree : ICallTree
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CallTree>();

    private readonly IStackframeResolver myStackframeResolver;
    private readonly ISessionMethods mySessionMethods;

    /// <summary>
    /// Parent index per call-tree node. -1 marks an entry not yet computed, and GetParent briefly
    /// uses entries as back links during a walk.
    /// </summary>
    private readonly ChunkList<int> myParents = new ChunkList<int>(expandNotViaAppend: false, maxCount: Int32.MaxValue, 84500);
    /// <summary>
    /// Native frame per node index. An entry without a value has not been resolved yet.
    /// </summary>
    private readonly ChunkList<NativeRuntimeStackFrame?> myNativeRuntimeFrames = new ChunkList<NativeRuntimeStackFrame?>(4, 84500);
    private JetBrains.Common.Util.MemoryMappedStorage.CachedUnalignedStructStreamingSection<CallTreeNode> myCallTreeReader;

    /// <summary>
    /// These caches are keyed by node index, and the last one by managed method index. Add is
    /// reached only after a TryGetValue miss, so no key is added twice.
    /// </summary>
    private readonly Dictionary<int, RuntimeStackFrame> myRuntimeFrames = new Dictionary<int, RuntimeStackFrame>();
    private readonly Dictionary<int, RuntimeStackTrace> myRuntimeStackTraces = new Dictionary<int, RuntimeStackTrace>();
    private readonly Dictionary<int, RuntimeStackTrace> myMethodRuntimeStackTraces = new Dictionary<int, RuntimeStackTrace>();

    public CallTree([NotNull] IStackframeResolver stackframeResolver,
                    [NotNull] ISessionMethods sessionMethods, IStreamingSections sections, Lifetime lifetime)
    {
      myStackframeResolver = stackframeResolver ?? throw new ArgumentNullException(nameof(stackframeResolver));
      mySessionMethods = sessionMethods ?? throw new ArgumentNullException(nameof(sessionMethods));
      sections.SectionsLoaded.Advise_RaisingFront(lifetime, () =>
                                                             {
                                                               myCallTreeReader = sections.UnresolvedCallTreeReader;
                                                             });
    }

    private RuntimeStackFrame? GetStackFrame(int callTreeNodeIndex)
    {
      if (myRuntimeFrames.TryGetValue(callTreeNodeIndex, out var existingFrame))
        return existingFrame;

      // Session method data is brought up to this node index before the node is resolved.
      mySessionMethods.ProcessMethodsUntilCallTreeNodeIndex(callTreeNodeIndex);

      if (myNativeRuntimeFrames.Count <= callTreeNodeIndex)
        myNativeRuntimeFrames.Extend(callTreeNodeIndex + 1);

      ourLogger.Trace($"GetStackFrame" +
                      $" calltreeIndex: {callTreeNodeIndex}" +
                      $" -> 0x{myCallTreeReader[callTreeNodeIndex].Key:X}");

      // The node's Key is resolved as an instruction pointer, and the result is stored so later
      // calls skip this lookup.
      if (!myNativeRuntimeFrames[callTreeNodeIndex].HasValue)
        myNativeRuntimeFrames[callTreeNodeIndex] = myStackframeResolver.ResolveByInstructionPointer(myCallTreeReader[callTreeNodeIndex].Key, callTreeNodeIndex);

      var nativeRuntimeFrame = myNativeRuntimeFrames[callTreeNodeIndex];

      if (nativeRuntimeFrame is null)
        return null;

      var frame = myStackframeResolver.ResolveStackFrame(nativeRuntimeFrame.Value);
      ourLogger.Trace($"GetStackFrame" +
                      $" resolved: {frame}");

      myRuntimeFrames.Add(callTreeNodeIndex, frame);
      return frame;
    }

    private int GetParent(int callTreeNodeIndex)
    {
      // Grows myParents to cover index n and fills each new entry with -1. c counts the added
      // entries, which are written from the end.
      void ExtendParents(int n)
      {
        if (myParents.Count <= n)
        {
          var c = n + 1 - myParents.Count;
          myParents.Extend(n + 1);
          while (c > 0)
            myParents[myParents.Count - c--] = -1;
        }
      }

      if (myParents.Count > callTreeNodeIndex && myParents[callTreeNodeIndex] != -1)
      {
        return myParents[callTreeNodeIndex];
      }

      // NextNodeIndex points to the next sibling, or to the parent when IsNextParent is set. The
      // walk follows siblings up to the parent link and stores the previous node in myParents as a
      // back link. Example: siblings 5→7→9, where 9 points to parent 2, leave myParents[7]=5,
      // myParents[5]=-1 and p=2. The CurrentCount bound ends the walk if no parent link is
      // reached.
      ExtendParents(callTreeNodeIndex);
      var countY = 0;
      var current = -1;
      var p = -1;
      do
      {
        var node = myCallTreeReader[callTreeNodeIndex];
        p = node.NextNodeIndex;
        if (node.IsNextParent)
        {
          break;
        }
        countY++;
        myParents[callTreeNodeIndex] = current;
        current = callTreeNodeIndex;
        callTreeNodeIndex = p;
        ExtendParents(callTreeNodeIndex);
      } while (countY < myCallTreeReader.CurrentCount);

      // Unwinds the back links and gives the parent p to every visited sibling except the last. In
      // the example, 7 and 5 become 2, while 9 keeps -1 and costs one read next time.
      for (; countY-- > 0;)
      {
        var z = current;
        current = myParents[current];
        myParents[z] = p;
      }

      return p;
    }

    public RuntimeStackTrace ResolveStackTrace(int calltreeIndex)
    {
      if (myRuntimeStackTraces.TryGetValue(calltreeIndex, out var existingStacktrace))
        return existingStacktrace;

      ourLogger.Trace($"ResolveStackTrace" +
                      $" calltreeIndex: {calltreeIndex}");

      // Frames are collected leaf first and null frames are skipped. The climb stops once the
      // parent is node 0, so node 0 gives a frame only when it is the starting index.
      var stackframeList = new List<RuntimeStackFrame>();
      var parentCallTreeIndex = calltreeIndex;
      do
      {
        var stackframe = GetStackFrame(parentCallTreeIndex);
        ourLogger.Trace($"GetStackFrame" +
                        $" calltreeIndex: {parentCallTreeIndex}" +
                        $" -> {stackframe}");
        if (stackframe.HasValue)
          stackframeList.Add(stackframe.Value);

        parentCallTreeIndex = GetParent(parentCallTreeIndex);
      } while (parentCallTreeIndex != 0);

      var stackTrace = new RuntimeStackTrace(stackframeList.ToArray());

      myRuntimeStackTraces.Add(calltreeIndex, stackTrace);
      return stackTrace;
    }

    /// <summary>
    /// Builds a cached one-frame trace for a method. With sequence points, the frame carries the
    /// first point's document with no positions and -1. Without them it carries no point and -2,
    /// which keeps the two cases apart.
    /// </summary>
    public RuntimeStackTrace ResolveStackTraceByMethodIndex(int managedMethodIndex)
    {
      if (myMethodRuntimeStackTraces.TryGetValue(managedMethodIndex, out var existingStacktrace))
        return existingStacktrace;
      RuntimeStackFrame runtimeFrame;
      if (mySessionMethods.TryGetSequencePoints(managedMethodIndex, out var sp) && sp.Any())
      {
        runtimeFrame = new RuntimeStackFrame(managedMethodIndex, new JoinedSequencePoint(sp[0].DocumentIndex, EmptyArray<DocumentPosition>.Instance), -1);
        
      }
      else
      {
        runtimeFrame = new RuntimeStackFrame(managedMethodIndex, null, -2);
      }
      var stackTrace = new RuntimeStackTrace(new []{runtimeFrame});
      
      myMethodRuntimeStackTraces.Add(managedMethodIndex, stackTrace);
      return stackTrace;
    }

    public bool TryResolveByMethodToken(Guid mvid, JetBrains.Metadata.Access.MetadataToken token, out int managedMethodIndex)
    {
      return mySessionMethods.TryGetMetadataMethod(mvid, token, out managedMethodIndex);
    }
  }
}
