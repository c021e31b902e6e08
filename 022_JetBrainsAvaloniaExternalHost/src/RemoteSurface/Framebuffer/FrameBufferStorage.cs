/*
 * Hands out a fixed ring of frames to one owner at a time and blocks the caller when every frame
 * is outstanding. All state is guarded by one lock object whose Monitor wait and pulse calls link
 * the methods: GetHandle takes the next slot and raises the busy count, FrameReceived lowers it,
 * and Resize waits for the count to reach zero before reallocating every frame. The frame slots
 * stay null until the first Resize, so it must run before GetHandle can return a usable frame.
 * Ownership changes and Dispose wake waiting threads so they can give up and return null.
 */
using System;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
  /// <summary>
  /// Represents double buffer implementation that allows
  /// to share data between producers and consumers.
  /// <remarks>
  /// The synchronization works in lock-before-copying mode.
  /// </remarks>
  /// </summary>
  public sealed class FrameBufferStorage : IDisposable
  {
    private readonly ILogger myLogger;
    private int myWriteIdx;
    private readonly int mySize;
    /// <summary>
    /// Count of frames handed out by GetHandle and not yet confirmed through FrameReceived.
    /// </summary>
    private int myFrameCount;
    /// <summary>
    /// Byte size of each frame; -1 until the first Resize, and it only grows afterwards.
    /// </summary>
    private long myFrameSize;
    private readonly string myWindowTitle;
    private readonly IFrameFactory myFrameFactory;
    private readonly FrameSession[] myFrames;
    private readonly string[] myFrameLocations;
    private readonly object myLockObj;
    private bool myDisposed;
    /// <summary>
    /// Only the object stored here may take or return frames; the comparison is by reference.
    /// </summary>
    private object myOwner;

    public int FrameCount => myFrameCount;
    
    /// <summary>
    /// Creates a new instance of FrameBufferStorage class.
    /// </summary>
    /// <param name="size">number of backing frames</param>
    public FrameBufferStorage(int size, [NotNull] string windowTitle, [NotNull] IFrameFactory frameFactory)
    {
      if (size <= 0)
      {
        throw new ArgumentException("Framebuffer size should be a positive number", nameof(size));
      }
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }
      myLogger = Logger.GetLogger<FrameBufferStorage>();
      myLockObj = new object();
      mySize = size;
      myWindowTitle = windowTitle;
      myFrameCount = 0;
      myWriteIdx = 0;
      myFrameSize = -1; // Not set yet.
      myFrameFactory = frameFactory ?? throw new ArgumentNullException(nameof(frameFactory));
      myFrames = new FrameSession[size];
      myFrameLocations = new string[size]; 
    }

    private bool IsOwner([NotNull] object requester)
    {
      return ReferenceEquals(requester, myOwner);
    }
    
    /// <summary>
    /// Taking ownership restarts the ring at slot 0 with no busy frames, so frames handed to a
    /// previous owner are no longer counted, and one waiting thread is woken; re-acquiring by the
    /// current owner changes nothing.
    /// </summary>
    public void AcquireOwnership([NotNull] object newOwner)
    {
      if (newOwner == null) throw new ArgumentNullException(nameof(newOwner));
      lock (myLockObj)
      {
        if (IsOwner(newOwner))
        {
          return;
        }
        myOwner = newOwner;
        ResetPosition();
        Monitor.Pulse(myLockObj);
      }
    }
    
    private void ResetPosition()
    {
      myFrameCount = 0;
      myWriteIdx = 0;
    }

    /// <summary>
    /// Returns null when disposed, when the requester is not the owner, or when either becomes true
    /// during the wait. With size 2, two calls hand out slots 0 and 1, and a third waits until
    /// FrameReceived frees one and then gets slot 0 again.
    /// </summary>
    public IFrameSession GetHandle([NotNull] object requester)
    {
      if (requester == null) throw new ArgumentNullException(nameof(requester));
      lock (myLockObj)
      {
        if (myDisposed || !IsOwner(requester))
        {
          return null;
        }
        if (myFrameCount == mySize)
        {
          // Monitor.Wait releases the lock, which lets FrameReceived, ReleaseOwner or Dispose run
          // and pulse this thread.
          Monitor.Wait(myLockObj);
        }
        // Check after waiting, just in case the handler has been released when the thread has been waiting.
        if (myDisposed || !IsOwner(requester))
        {
          return null;
        }
        var idx = myWriteIdx;
        myWriteIdx = (myWriteIdx + 1) % mySize;
        myFrameCount++;
        return myFrames[idx];
      }
    }

    public void FrameReceived([NotNull] object requester)
    {
      if (requester == null) throw new ArgumentNullException(nameof(requester));
      lock (myLockObj)
      {
        if (myDisposed)
        {
          return;
        }
        // Need to upsert so irrelevant frame will be dropped here.
        if (!IsOwner(requester))
        {
          return;
        }
        // Only the busy count is lowered; no slot is named, so which slot is reused next follows
        // from the write position alone.
        myFrameCount--;
        Monitor.Pulse(myLockObj);
      }
    }

    /// <summary>
    /// Must be called with the lock held; the loop re-checks after each wakeup because a pulse can
    /// arrive while frames are still busy.
    /// </summary>
    private void WaitTillAllFramesAreProcessed()
    {
      while (myFrameCount != 0 && !myDisposed && myOwner != null)
      {
        // Thread will wait until all frames are saved, the owner is released or the storage is disposed
        Monitor.Wait(myLockObj);
      }
    }
    
    /// <summary>
    /// Creates frames on first use and otherwise replaces each one through Resize, then records
    /// every frame's current location, which is a new name after a resize.
    /// </summary>
    private void ResizeUnderlyingFrames()
    {
      for (var frameIndex = 0; frameIndex < myFrames.Length; frameIndex++)
      {
        if (myFrames[frameIndex] == null)
        {
          // No need to resize
          var frame = myFrameFactory.CreateFrame(myWindowTitle, myFrameSize);
          myFrames[frameIndex] = new FrameSession(frame);
        }
        else
        {
          // Resize
          myFrames[frameIndex].Resize(myFrameSize);
        }
        myFrameLocations[frameIndex] = myFrames[frameIndex].GetLocation();
      }
    }

    /// <remarks>
    /// Synchronous method.
    /// Will cause thread lock in order to reallocate all frame.
    /// </remarks>
    public string[] Resize(int width, int height)
    {
      // Both sides are clamped to at least 1, so a zero or negative size still yields a positive
      // frame size.
      width = Math.Max(1, width);
      height = Math.Max(1, height);
      lock (myLockObj)
      {
        if (myDisposed)
        {
          throw new ObjectDisposedException(nameof(FrameBufferStorage));
        }
        const long frameBufferBytesPerPixel = 4;
        // At 4 bytes per pixel, 800 by 600 gives 1,920,000 bytes; a later 640 by 480 request
        // (1,228,800) is not larger, so null is returned and the bigger frames are kept.
        var newFrameSize = width * height * frameBufferBytesPerPixel;
        if (newFrameSize <= myFrameSize)
        {
          return null;
        }
        // The new size is stored before waiting, and because the wait releases the lock, another
        // Resize with the same or a smaller size returns null at once.
        myFrameSize = newFrameSize;
        // Waits until all frames are processed by the host side.
        WaitTillAllFramesAreProcessed();
        // Recheck if the storage has been disposed by the host side
        if (myDisposed)
        {
          myLogger.Info("Framebuffer resize: framebuffer has been closed");
          return null;
        }
        ResizeUnderlyingFrames();
        ResetPosition();
        // The ring restarts at slot 0, and the returned array lists the new locations in slot
        // order.
        return myFrameLocations;
      }
    }

    /// <summary>
    /// Clearing the owner wakes all waiters: GetHandle callers return null and a waiting Resize
    /// stops waiting.
    /// </summary>
    public void ReleaseOwner([NotNull] object supposedOwner)
    {
      if (supposedOwner == null) throw new ArgumentNullException(nameof(supposedOwner));
      lock (myLockObj)
      {
        if (!IsOwner(supposedOwner))
        {
          return;
        }
        myOwner = null;
        Monitor.PulseAll(myLockObj);
      }
    }
    
    /// <summary>
    /// Frames still held by a consumer are only marked for deletion by FrameSession and are removed
    /// when released; a frame that throws is logged so the remaining frames are still deleted.
    /// </summary>
    public void Dispose()
    {
      lock (myLockObj)
      {
        if (myDisposed)
        {
          return;
        }
        myLogger.Info($"Close framebuffer. First frame name: {myFrames.FirstOrDefault()?.GetLocation()}");
        for (var frameIndex = 0; frameIndex < mySize; frameIndex++)
        {
          try
          {
            myFrames[frameIndex]?.Delete();
          }
          catch (Exception ex)
          {
            myLogger.Error(ex, "Exception occured when trying to release frame object");
          }
        }
        myDisposed = true;
        Monitor.PulseAll(myLockObj);
      }
    }
    
    /// <summary>
    /// Snapshot of the ring state for diagnostics, taken under the lock.
    /// </summary>
    public string DebugData(object requester)
    {
      lock (myLockObj)
      {
        return $"Disposed: {myDisposed}\r\n" +
               $"Busy frames: {myFrameCount}\r\n" +
               $"Write idx: {myWriteIdx}\r\n" +
               $"Has owner: {myOwner != null}\r\n" +
               $"Requested by owner: {ReferenceEquals(requester, myOwner)}";
      }
    }
  }
}
