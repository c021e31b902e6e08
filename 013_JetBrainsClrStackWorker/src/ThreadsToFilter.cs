/*
 * Recognizes threads whose stacks show only idle or infrastructure frames, which lets a caller set
 * them apart from threads doing their own work. One static set holds the frame strings of known
 * waiting and plumbing code: thread pool workers parked on semaphores, IO completion and socket
 * event polling, timers, wait handles and Monitor waits, socket receive loops, dispatcher message
 * pumps, scheduler queues and thread start wrappers. These entries span both mscorlib and
 * System.Private.CoreLib runtimes, and both Winsock and Unix socket interop. IsWellKnownThread
 * checks a whole stack against that set, which is built once when the class is first used and is
 * only read afterwards.
 */
using System.Collections.Generic;

namespace JetBrains.ClrStack.Worker
{
  /// <summary>
  /// Static class with no state besides the frame set, so IsWellKnownThread depends only on its
  /// argument and the fixed entries below.
  /// </summary>
  public static class ThreadsToFilter
  {
    /// <summary>
    /// Returns true when every frame of the stack is an entry of the set, in any order and with any
    /// repetition; position and sequence are not checked. Example: a stack of
    /// System.Threading.Monitor.Wait(System.Object) and System.Threading.Thread.StartCallback()
    /// gives true, while adding one frame such as MyApp.Worker.Run() gives false. An empty array
    /// gives true, since the loop never runs. A null array makes the foreach throw
    /// NullReferenceException.
    /// </summary>
    public static bool IsWellKnownThread(string[] frames)
    {
      // Frames are checked from the first element onward, and the first frame not in the set ends
      // the scan, so the cost grows with the number of frames only up to the first mismatch.
      foreach (string frame in frames)
      {
        // Contains uses the set's default string comparer, which is ordinal and case-sensitive. A
        // frame matches only if it equals an entry character for character, including parameter
        // lists, ByRef suffixes, generic arity markers and compiler-generated names such as
        // c__DisplayClass34_1. A null element never matches, because null is not an entry, so it
        // makes the result false.
        if (!ourFramesToFilter.Contains(frame))
        {
          // One unknown frame is enough to treat the thread as doing its own work, so the rest of
          // the stack is not examined. To make another idle stack count as well-known, every one
          // of its frames has to be added to the set.
          return false;
        }
      }

      // Reached only when no frame failed the lookup, which includes the empty stack. Because the
      // rule is membership of each frame rather than a matching pattern, a stack that mixes
      // well-known frames from different idle patterns is also reported as well-known. For
      // example, a timer frame stacked above a socket receive frame still gives true.
      return true;
    }


    /// <summary>
    /// Each entry is the exact text of one frame, and bracketed entries such as [GCFrame] are
    /// matched like any other string. The empty string is an entry, so blank frame strings count as
    /// well-known. Entries that differ only in closure or P/Invoke stub numbers, such as
    /// DisplayClass34_1 and DisplayClass32_1 or the recv stubs 12_0 and 13_0, are listed separately
    /// because matching is exact, and a renumbered stub or closure no longer matches. The
    /// initializer calls Add for each entry, which ignores a string already present, so a repeated
    /// entry such as SingleThreadScheduler.Run() has no effect and entry order does not matter.
    /// </summary>
    private static readonly HashSet<string> ourFramesToFilter = new HashSet<string>
    {
      "",
      "[InlinedCallFrame]",
      "Interop+Kernel32.GetQueuedCompletionStatus(IntPtr, UInt32 ByRef, UIntPtr ByRef, IntPtr ByRef, Int32)",
      "System.Threading.LowLevelLifoSemaphore.WaitForSignal(Int32)",
      "System.Threading.LowLevelLifoSemaphore.Wait(Int32, Boolean)",
      "System.Threading.PortableThreadPool+WorkerThread.WorkerThreadStart()",
      "[DebuggerU2MCatchHandlerFrame]",
      "System.Threading.PortableThreadPool+IOCompletionPoller.Poll()",
      "[HelperMethodFrame] (System.Threading.WaitHandle.WaitOneCore)",
      "System.Threading.WaitHandle.WaitOneNoCheck(Int32)",
      "JetBrains.Application.Threading.Tasks.Scheduler.JetScheduler.ManagerThreadProc()",
      "System.Threading.PortableThreadPool+GateThread.GateThreadStart()",
      "System.Threading.TimerQueue.TimerThread()",
      "[HelperMethodFrame] (System.Threading.WaitHandle.WaitMultipleIgnoringSyncContext)",
      "System.Threading.SynchronizationContext.WaitHelper(IntPtr[], Boolean, Int32)",
      "JetBrains.Application.Threading.Tasks.Scheduler.WaitCountSyncContext.Wait(IntPtr[], Boolean, Int32)",
      "[HelperMethodFrame_1OBJ] (System.Threading.Monitor.ObjWait)",
      "JetBrains.Application.Threading.Tasks.Scheduler.JetSchedulerThread.ThreadPoolProc()",
      "JetBrains.Application.Threading.Tasks.Scheduler.JetSchedulerThread.StartProc()",
      "[InlinedCallFrame] (JetBrains.Interop.WinApi.User32Dll.MsgWaitForMultipleObjectsEx)",
      "ILStubClass.IL_STUB_PInvoke(UInt32, Void**, Int32, UInt32, UInt32)",
      "JetBrains.Util.Concurrency.WinDispatcherImpl.JetBrains.Threading.IPlatformSpecificJetDispatcherThreadUnderlyingTransport.PumpMessagesOnce(System.TimeSpan)",
      "JetBrains.Threading.RunsAndSleeps.RunOrSleep(System.Func`1<Boolean>, JetBrains.DataFlow.IProperty`1<Boolean>, System.TimeSpan, JetBrains.Threading.OnWaitTimeout)",
      "JetBrains.Threading.JetDispatcher.Run()",
      "JetBrains.Threading.JetDispatcher+<>c__DisplayClass34_1.<CreateDispatcherThread>b__1()",
      "JetBrains.Threading.ByteBufferAsyncProcessor.ThreadProc()",
      "JetBrains.Threading.ByteBufferAsyncProcessor.ThreadProcCatchAbort()",
      "Interop+Winsock.<recv>g____PInvoke|12_0(IntPtr, Byte*, Int32, System.Net.Sockets.SocketFlags)",
      "Interop+Winsock.recv(System.Net.Sockets.SafeSocketHandle, Byte*, Int32, System.Net.Sockets.SocketFlags)",
      "System.Net.Sockets.Socket.Receive(Byte[], Int32, Int32, System.Net.Sockets.SocketFlags, System.Net.Sockets.SocketError ByRef)",
      "JetBrains.Rd.Impl.SocketWire+Base.ReceiveFromSocket(Byte[], Int32, Int32)",
      "JetBrains.Rd.Impl.BufferWindow.Read(JetBrains.Rd.Impl.BufferWindow ByRef, Receiver, Int32)",
      "JetBrains.Rd.Impl.SocketWire+Base.ReceiveFromPkgBuffer(Byte[], Int32, Int32)",
      "JetBrains.Rd.Impl.SocketWire+Base.ReadMsg()",
      "JetBrains.Rd.Impl.SocketWire+Base.ReceiverProc(System.Net.Sockets.Socket)",
      "JetBrains.Rd.Impl.SocketWire+Base+<>c__DisplayClass19_0.<.ctor>b__1(System.Net.Sockets.Socket)",
      "JetBrains.Collections.Viewable.SignalBase`1[[System.__Canon, System.Private.CoreLib]].Fire(System.__Canon)",
      "JetBrains.Collections.Viewable.ViewableProperty`1[[System.__Canon, System.Private.CoreLib]].set_Value(System.__Canon)",
      "JetBrains.Rd.Impl.SocketWire+Client+<>c__DisplayClass1_0.<.ctor>b__0()",
      "JetBrains.Collections.BlockingPriorityQueue`1[[JetBrains.Application.Threading.Tasks.SingleThreadExecutor+OrderedTask, JetBrains.Platform.Shell]].ExtractOrBlock()",
      "JetBrains.Application.Threading.Tasks.SingleThreadExecutor.ThreadProc()",
      "JetBrains.Application.Threading.Tasks.SingleThreadExecutor.StartProc()",
      "System.Threading.ExecutionContext.RunInternal(System.Threading.ExecutionContext, System.Threading.ContextCallback, System.Object)",
      "JetBrains.Collections.BlockingPriorityQueue`1[[System.__Canon, System.Private.CoreLib]].ExtractOrBlock()",
      "JetBrains.Collections.Viewable.SingleThreadScheduler.ExecuteOneAction(Boolean)",
      "JetBrains.Collections.Viewable.SingleThreadScheduler.Run()",
      "JetBrains.Collections.Viewable.SingleThreadScheduler+<>c__DisplayClass15_0.<RunOnSeparateThread>b__0()",
      "JetBrains.Rd.Impl.BufferWindow.Read(JetBrains.Rd.Impl.BufferWindow ByRef, Receiver)",
      "JetBrains.Rd.Impl.SocketWire+Server+<>c__DisplayClass4_0.<StartServerSocket>b__1()",
      "JetBrains.Diagnostics.LogEx.Catch(JetBrains.Diagnostics.ILog, System.Action)",
      "JetBrains.Rd.Impl.SocketWire+Server+<>c__DisplayClass4_0.<StartServerSocket>b__0()",
      "System.Threading.WaitHandle.WaitAnyMultiple(System.ReadOnlySpan`1<Microsoft.Win32.SafeHandles.SafeWaitHandle>, Int32)",
      "System.Threading.PortableThreadPool+WaitThread.WaitThreadStart()",
      "[InlinedCallFrame] (Interop+Kernel32.<GetQueuedCompletionStatus>g____PInvoke|50_0)",
      "Interop+Kernel32.<ReadFile>g____PInvoke|178_0(IntPtr, Byte*, Int32, Int32*, System.Threading.NativeOverlapped*)",
      "Interop+Kernel32.ReadFile(System.Runtime.InteropServices.SafeHandle, Byte*, Int32, Int32 ByRef, System.Threading.NativeOverlapped*)",
      "System.IO.RandomAccess.ReadAtOffset(Microsoft.Win32.SafeHandles.SafeFileHandle, System.Span`1<Byte>, Int64)",
      "Microsoft.Win32.SafeHandles.SafeFileHandle+ThreadPoolValueTaskSource.ExecuteInternal()",
      "Microsoft.Win32.SafeHandles.SafeFileHandle+ThreadPoolValueTaskSource.System.Threading.IThreadPoolWorkItem.Execute()",
      "System.Threading.ThreadPoolWorkQueue.Dispatch()",
      "JetBrains.Util.Concurrency.WinDispatcherImpl.InternalWaitForMessages(UInt32)",
      "System.Net.Sockets.SocketPal.Receive(System.Net.Sockets.SafeSocketHandle, System.Span`1<Byte>, System.Net.Sockets.SocketFlags, Int32 ByRef)",
      "System.Net.Sockets.Socket.Receive(Byte[], Int32, Int32, System.Net.Sockets.SocketFlags)",
      "System.Threading.ManualResetEventSlim.Wait(Int32, System.Threading.CancellationToken)",
      "JetBrains.Common.Util.Tasks.Impl.PerThreadTaskSchedulerInternal+Worker.DoWork()",
      "System.Threading.WaitHandle.WaitOne(Int32)",
      "[InlinedCallFrame] (Interop+Winsock.<recv>g____PInvoke|13_0)",
      "System.Threading.Monitor.Wait(System.Object)",
      "System.Threading.Monitor.Wait(System.Object, Int32)",

      "[InlinedCallFrame] (Interop+Kernel32.<ReadFile>g____PInvoke|199_0)",
      "System.IO.RandomAccess+<>c.<ReadAtOffsetAsync>b__19_0(System.ValueTuple`4<Microsoft.Win32.SafeHandles.SafeFileHandle,System.Memory`1<Byte>,Int64,System.IO.Strategies.OSFileStreamStrategy>)",
      "System.Threading.AsyncOverSyncWithIoCancellation+<InvokeAsync>d__8`2[[System.ValueTuple`4[[System.__Canon, System.Private.CoreLib],[System.Memory`1[[System.Byte, System.Private.CoreLib]], System.Private.CoreLib],[System.Int64, System.Private.CoreLib],[System.__Canon, System.Private.CoreLib]], System.Private.CoreLib],[System.Int32, System.Private.CoreLib]].MoveNext()",
      "[InlinedCallFrame] (Interop+Kernel32.<GetQueuedCompletionStatus>g____PInvoke|51_0)",
      "[HelperMethodFrame] (System.Threading.Thread.SleepInternal)",
      "System.Threading.Thread.Sleep(Int32)",
      "JetBrains.Diagnostics.ProcessWatchdog+<>c__DisplayClass8_0.<StartWatchdogForPid>b__0()",

      "System.Threading.Thread.StartCallback()",


      "[InlinedCallFrame] (System.Threading.LowLevelLifoSemaphore.<WaitNative>g____PInvoke|3_0)",
      "System.Threading.LowLevelLifoSemaphore.WaitNative(Microsoft.Win32.SafeHandles.SafeWaitHandle, Int32)",
      "JetBrains.Collections.BlockingPriorityQueue`1[[System.__Canon, System.Private.CoreLib]].TryExtract(System.__Canon ByRef, Int32)",
      "JetBrains.Util.Concurrency.SimpleQueueTransportForJetDispatcher.JetBrains.Threading.IPlatformSpecificJetDispatcherThreadUnderlyingTransport.PumpMessagesOnce(System.TimeSpan)",
      "[InlinedCallFrame] (Interop+Sys.<ReceiveMessage>g____PInvoke|61_0)",
      "Interop+Sys.ReceiveMessage(System.Runtime.InteropServices.SafeHandle, MessageHeader*, System.Net.Sockets.SocketFlags, Int64*)",
      "System.Net.Sockets.SocketPal.SysReceive(System.Net.Sockets.SafeSocketHandle, System.Net.Sockets.SocketFlags, System.Span`1<Byte>, System.Span`1<Byte>, Int32 ByRef, System.Net.Sockets.SocketFlags ByRef, Error ByRef)",
      "System.Net.Sockets.SocketPal.TryCompleteReceiveFrom(System.Net.Sockets.SafeSocketHandle, System.Span`1<Byte>, System.Collections.Generic.IList`1<System.ArraySegment`1<Byte>>, System.Net.Sockets.SocketFlags, System.Span`1<Byte>, Int32 ByRef, Int32 ByRef, System.Net.Sockets.SocketFlags ByRef, System.Net.Sockets.SocketError ByRef)",
      "System.Net.Sockets.SocketAsyncContext.ReceiveFrom(System.Memory`1<Byte>, System.Net.Sockets.SocketFlags ByRef, System.Memory`1<Byte>, Int32 ByRef, Int32, Int32 ByRef)",
      "System.Net.Sockets.SocketPal.Receive(System.Net.Sockets.SafeSocketHandle, Byte[], Int32, Int32, System.Net.Sockets.SocketFlags, Int32 ByRef)",
      "Interop+Sys.WaitForSocketEvents(IntPtr, SocketEvent*, Int32*)",
      "System.Net.Sockets.SocketAsyncEngine.EventLoop()",
      "System.Threading.Thread+StartHelper.Callback(System.Object)",
      "[InlinedCallFrame] (System.Threading.Thread.YieldInternal)",
      "System.Threading.LowLevelLifoSemaphore.<WaitNative>g____PInvoke|3_0(IntPtr, Int32)",
      "[InlinedCallFrame] (System.Threading.Thread.UninterruptibleSleep0)",
      "Interop+Sys.<ReceiveMessage>g____PInvoke|60_0(IntPtr, MessageHeader*, System.Net.Sockets.SocketFlags, Int64*)",
      "System.Net.Sockets.SocketPal.SysReceive(System.Net.Sockets.SafeSocketHandle, System.Net.Sockets.SocketFlags, System.Span`1<Byte>, Byte[], Int32 ByRef, System.Net.Sockets.SocketFlags ByRef, Error ByRef)",
      "System.Net.Sockets.SocketPal.TryCompleteReceiveFrom(System.Net.Sockets.SafeSocketHandle, System.Span`1<Byte>, System.Collections.Generic.IList`1<System.ArraySegment`1<Byte>>, System.Net.Sockets.SocketFlags, Byte[], Int32 ByRef, Int32 ByRef, System.Net.Sockets.SocketFlags ByRef, System.Net.Sockets.SocketError ByRef)",
      "System.Net.Sockets.SocketAsyncContext.ReceiveFrom(System.Memory`1<Byte>, System.Net.Sockets.SocketFlags ByRef, Byte[], Int32 ByRef, Int32, Int32 ByRef)",
      "System.Threading.ManualResetEventSlim.Wait(Int32)",
      "[HelperMethodFrame]",
      "JetBrains.Util.Concurrency.Threading.UnlimitedThreadPool.ThreadProc()",
      "ILStubClass.IL_STUB_PInvoke(UInt32, Void**, UInt32, UInt32, UInt32)",
      "JetBrains.Util.Concurrency.Dispatcher.WindowsMessageQueueTransportForJetDispatcher.JetBrains.Threading.IPlatformSpecificJetDispatcherThreadUnderlyingTransport.PumpMessagesOnce(System.TimeSpan)",
      "JetBrains.Threading.RunsAndSleeps.RunOrSleep(System.Func`1<Boolean>, JetBrains.DataFlow.IProperty`1<Boolean>, System.TimeSpan, JetBrains.Threading.OnWaitTimeout, RunOrSleepFlags)",
      "JetBrains.Threading.JetDispatcher+<>c__DisplayClass32_1.<CreateDispatcherThread>b__1()",
      "[InlinedCallFrame] (Interop+Kernel32.Sleep)",
      "[InlinedCallFrame] (JetBrains.Interop.WinApi.User32Dll.DispatchMessageW)",
      "ILStubClass.IL_STUB_PInvoke(JetBrains.Interop.WinApi.MSG*)",
      "JetBrains.Util.Concurrency.Dispatcher.WindowsMessageQueueTransportForJetDispatcher.InternalPumpMessagesOnce()",
      "System.Threading.WaitHandle.WaitOneNoCheck(Int32, Boolean, System.Object, WaitHandleWaitSourceMap)",
      "[GCFrame]",
      "DomainBoundILStubClass.IL_STUB_PInvoke(UInt32, Void**, UInt32, UInt32, UInt32)",
      "System.Threading.ExecutionContext.RunInternal(System.Threading.ExecutionContext, System.Threading.ContextCallback, System.Object, Boolean)",
      "System.Threading.ExecutionContext.Run(System.Threading.ExecutionContext, System.Threading.ContextCallback, System.Object, Boolean)",
      "System.Threading.ExecutionContext.Run(System.Threading.ExecutionContext, System.Threading.ContextCallback, System.Object)",
      "System.Threading.ThreadHelper.ThreadStart()",
      "[HelperMethodFrame_1OBJ] (System.Threading.SynchronizationContext.WaitHelper)",
      "System.Net.TimerThread.ThreadProc()",
      "System.Threading.WaitHandle.WaitAny(System.Threading.WaitHandle[], Int32, Boolean)",
      "[HelperMethodFrame_1OBJ] (System.Threading.WaitHandle.WaitMultiple)",
      "JetBrains.Collections.Viewable.SingleThreadScheduler.Run()",
      "[InlinedCallFrame] (MS.Win32.UnsafeNativeMethods.IntGetMessageW)",
      "Microsoft.VisualStudio.PlatformUI.Diagnostics.ThreadPoolWatcher.WatcherThread()",
      "System.Threading.Thread.Sleep(System.TimeSpan)",
      "[HelperMethodFrame_1OBJ] (System.Threading.WaitHandle.WaitOneNative)",
      "System.Threading.WaitHandle.InternalWaitOne(System.Runtime.InteropServices.SafeHandle, Int64, Boolean, Boolean)",
      "System.Threading.WaitHandle.WaitOne(Int32, Boolean)",
      "JetBrains.Collections.BlockingPriorityQueue`1[[System.__Canon, mscorlib]].ExtractOrBlock()"
    };
  }
}
