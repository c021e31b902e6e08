/*
 * Picks one preferred managed stack frame from the debugger session, either overall or one per app
 * domain. Frames come lazily from each thread that is neither blocked nor in native code, with
 * native frames dropped. They are folded pairwise through a comparer, keeping the higher-ranked
 * frame. Without a caller-supplied comparer, frames are ranked by origin alone: user code above
 * external code above the last listed origin.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using JetBrains.Util;
using JetBrains.Annotations;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.TasksView.Processors
{
  [DebuggerSessionComponent]
  public class BestFrameSelector
  {
    [NotNull] private IDebuggerSession mySession;
    private readonly IComparer<IStackFrame> myDefaultComparer;

    public BestFrameSelector([NotNull] IDebuggerSession debuggerSession)
    {
      mySession = debuggerSession;
      myDefaultComparer = new DefaultFrameComparer();
    }

    [CanBeNull]
    public Dictionary<ulong, IStackFrame> SelectPerDomain([CanBeNull] IComparer<IStackFrame> comparer = null)
    {
      var map = new Dictionary<ulong, IStackFrame>();

      foreach (var frame in GetFrames())
      {
        var appDomainId = GetAppDomainId(frame);
        if (appDomainId == null) 
          continue;

        var id = appDomainId.Value;
        // The first frame of a domain is stored as is; each later frame of that domain is weighed
        // against the stored one.
        if (!map.TryAdd(id, frame))
          map[id] = ChooseFrame(map.TryGetValue(id), frame, comparer ?? myDefaultComparer);
      }

      return map;
    }
    
    [CanBeNull]
    public IStackFrame Select([CanBeNull] IComparer<IStackFrame> comparer = null)
    {
      IStackFrame result = null;

      foreach (var frame in GetFrames())
        result = result == null ? frame : ChooseFrame(result, frame, comparer ?? myDefaultComparer);

      return result;
    }

    [NotNull]
    private IEnumerable<IStackFrame> GetFrames()
    {
      foreach (var thread in mySession.GetThreads())
      {
        if (IThreadEx.IsBlocked(thread) || IThreadEx.IsInNativeCode(thread))
          continue;

        var callStack = thread.CallStack;
        foreach (var frame in callStack.Frames)
        {
          if (StackFrameUtil.IsNative(frame)) 
            continue;

          yield return frame;
        }
      }
    }

    private static IStackFrame ChooseFrame(
      [CanBeNull] IStackFrame first,
      [NotNull] IStackFrame second,
      [NotNull] IComparer<IStackFrame> comparer)
    {
      if (first == null)
        return second;

      // A tie keeps first, so among equally ranked frames the one enumerated earliest wins. For
      // example, two user-code frames both score 32, Compare gives 0, and the stored frame stays.
      return comparer.Compare(first, second) < 0 ? second : first;
    }

    [CanBeNull]
    private static ulong? GetAppDomainId([NotNull] IStackFrame frame)
    {
      // A COMException while reading the domain id counts as having no id, and SelectPerDomain
      // then skips the frame.
      try
      {  
        return frame.GetAppDomainId();
      }
      catch (COMException)
      {}

      return null;
    }

    private class DefaultFrameComparer : IComparer<IStackFrame>
    {
      public int Compare(IStackFrame x, IStackFrame y)
      {
        // Null ranks below any frame, and the same reference is equal to itself; only two distinct
        // frames reach the scoring.
        if (ReferenceEquals(x, y))
          return 0;

        if (y == null)
          return 1;

        if (x == null)
          return -1;

        var xScore = GetFrameScore(x);
        var yScore = GetFrameScore(y);

        return xScore.CompareTo(yScore);
      }

      private static byte GetFrameScore([NotNull] IStackFrame frame)
      {
        int result = 0;
        
        // Each origin sets its own bit (user code 32, external 16, the last case 8), so the order
        // follows origin only. An origin not listed here throws, and that exception leaves Select
        // or SelectPerDomain.
        switch (frame.Properties.FrameOrigin)
        {
          case StackFrameOrigin.UserCode:
            result |= (1 << 5);
            break;
          case StackFrameOrigin.External:
            result |= (1 << 4);
            break;
          case StackFrameOrigin.Decompiled:
            result |= (1 << 3);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        
        return (byte) result;
      }
    }
  }
}
