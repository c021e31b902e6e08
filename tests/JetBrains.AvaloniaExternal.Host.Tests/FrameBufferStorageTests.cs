/*
 * Tests a frame buffer storage: a ring of shared frames handed to one owner at a time, backed here
 * by in-memory frames that record their size and deletion. Resize creates or grows the frames and
 * returns their locations. GetHandle gives the owner the next free slot, blocking while every slot
 * waits for the frontend, and FrameReceived frees the oldest slot. ReleaseOwner and Dispose end
 * waiting calls. Two tests use real pieces: the Linux frame factory's descriptors and the unique
 * frame name generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux;

namespace JetBrains.AvaloniaExternal.Host.Tests;

public class FrameBufferStorageTests
{
  /// <summary>
  /// Resize returns a new frame whose name gains a "+", so a grown slot shows up in the locations
  /// that Resize returns.
  /// </summary>
  private sealed class MemoryFrame(string name, long size) : IFrame
  {
    public readonly long Size = size;
    public bool Deleted;
    public nint GetHandle() => 1;
    public string GetLocation() => name;
    public IFrame Resize(long frameSize) => new MemoryFrame(name + "+", frameSize);
    public void Delete() => Deleted = true;
  }

  private sealed class MemoryFrameFactory : IFrameFactory
  {
    public readonly List<MemoryFrame> Frames = new();

    public IFrame CreateFrame(string windowTitle, long frameSize)
    {
      // Names are the window title plus a creation index, for example W0 and W1 for a two-slot
      // storage titled W.
      var frame = new MemoryFrame($"{windowTitle}{Frames.Count}", frameSize);
      Frames.Add(frame);
      return frame;
    }
  }

  [Fact]
  public void SlotsComeInRingOrderAndOnlyGrow()
  {
    var factory = new MemoryFrameFactory();
    var storage = new FrameBufferStorage(2, "W", factory);
    var owner = new object();
    storage.AcquireOwnership(owner);

    // The first resize creates both slots; a request of 10 by 0 gives them 40 bytes each.
    Assert.Equal(new[] { "W0", "W1" }, storage.Resize(10, 0));
    Assert.Equal(40, factory.Frames[0].Size);
    // A smaller request returns null, since frames only grow.
    Assert.Null(storage.Resize(5, 2));

    // Slots come in ring order: after two handles both slots are busy, and one FrameReceived frees
    // the first, which is handed out again.
    var first = storage.GetHandle(owner);
    var second = storage.GetHandle(owner);
    Assert.NotSame(first, second);
    Assert.Equal(2, storage.FrameCount);
    storage.FrameReceived(owner);
    Assert.Same(first, storage.GetHandle(owner));

    // Two more receipts free both slots, so the resize below replaces both with larger frames.
    storage.FrameReceived(owner);
    storage.FrameReceived(owner);
    Assert.Equal(new[] { "W0+", "W1+" }, storage.Resize(20, 20));
  }

  [Fact]
  public void OnlyTheOwnerGetsFramesAndAFullRingWaitsForTheFrontend()
  {
    var storage = new FrameBufferStorage(1, "W", new MemoryFrameFactory());
    object owner = new object(), other = new object();
    storage.AcquireOwnership(owner);
    storage.Resize(1, 1);

    // A non-owner gets null, and its FrameReceived leaves the count unchanged.
    Assert.Null(storage.GetHandle(other));
    Assert.NotNull(storage.GetHandle(owner));
    storage.FrameReceived(other);
    Assert.Equal(1, storage.FrameCount);

    // The single slot is busy, so the owner's next GetHandle blocks until the frontend reports the
    // frame.
    var waiting = Task.Run(() => storage.GetHandle(owner));
    Assert.False(waiting.Wait(100));
    storage.FrameReceived(owner);
    Assert.NotNull(waiting.Result);

    // Releasing the owner wakes a blocked GetHandle with null.
    var released = Task.Run(() => storage.GetHandle(owner));
    Assert.False(released.Wait(100));
    storage.ReleaseOwner(owner);
    Assert.Null(released.Result);
  }

  [Fact]
  public void AResizeWaitingForABusyFrameGoesOnWhenTheOwnerIsReleased()
  {
    var storage = new FrameBufferStorage(1, "W", new MemoryFrameFactory());
    var owner = new object();
    storage.AcquireOwnership(owner);
    storage.Resize(1, 1);
    storage.GetHandle(owner);

    // The only slot is handed out, so the resize waits. Releasing the owner lets it finish and
    // grow that slot.
    var resize = Task.Run(() => storage.Resize(2, 2));
    Assert.False(resize.Wait(100));
    storage.ReleaseOwner(owner);
    Assert.True(resize.Wait(5000));
    Assert.Equal(new[] { "W0+" }, resize.Result);
  }

  [Fact]
  public void ALinuxFrameKeepsNoDescriptorOfItsSharedMemoryOpen()
  {
    // The check reads /proc/self/fd, so it runs only on Linux.
    if (!OperatingSystem.IsLinux()) return;
    var frame = new LinuxFrameFactory("Tests").CreateFrame("W", 64);
    // Descriptor targets are collected before Delete, while the frame still exists; its shared
    // memory would appear as /dev/shm followed by the frame's location.
    var open = Directory.GetFiles("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget).ToList();
    frame.Delete();
    Assert.DoesNotContain("/dev/shm" + frame.GetLocation(), open);
  }

  [Fact]
  public void DisposeDeletesFramesButNotOneInUse()
  {
    var factory = new MemoryFrameFactory();
    var storage = new FrameBufferStorage(2, "W", factory);
    var owner = new object();
    storage.AcquireOwnership(owner);
    storage.Resize(1, 1);
    var session = storage.GetHandle(owner);
    // The owner holds slot 0 and reads its handle. Dispose deletes slot 1 at once but deletes slot
    // 0 only when the session is released.
    session.GetHandle();

    storage.Dispose();
    Assert.Equal(new[] { false, true }, new[] { factory.Frames[0].Deleted, factory.Frames[1].Deleted });
    // After Dispose the storage hands out nothing.
    Assert.Null(storage.GetHandle(owner));
    session.Release();
    Assert.True(factory.Frames[0].Deleted);
  }

  [Fact]
  public void FrameNamesAreReusedAfterRelease()
  {
    // Names are as long as the first argument, 31 characters here, and start with "/" and the
    // number.
    var generator = new UniqueFrameNameGenerator(31, "App");
    var first = generator.Generate("T");
    var second = generator.Generate("T");
    Assert.Equal((1, 2), (first.Number, second.Number));
    Assert.StartsWith("/1", first.Name);
    Assert.Equal(31, first.Name.Length);
    first.Release();
    // A released number is the lowest one given out again; 3 follows while 1 and 2 are taken.
    Assert.Equal(1, generator.Generate("T").Number);
    Assert.Equal(3, generator.Generate("T").Number);
  }
}
