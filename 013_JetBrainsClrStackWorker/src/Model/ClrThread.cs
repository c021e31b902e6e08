/*
 * Carries one thread's id and frame texts across the protocol. The hand-written read and write
 * delegates must stay mirror images of each other.
 */
using JetBrains.Rd;
using JetBrains.Serialization;

namespace JetBrains.Rider.Model.ClrStackWorker;

/// <summary>A managed thread and the text of its stack frames, innermost first.</summary>
public sealed class ClrThread
{
  public ClrThread(int id, string[] frames)
  {
    Id = id;
    Frames = frames;
  }

  public int Id { get; }

  public string[] Frames { get; }

  public static readonly CtxReadDelegate<ClrThread> Read = (ctx, reader) =>
  {
    var id = reader.ReadInt();
    // The wire order is id, frame count, then each frame string. For example, id 7 with two frames
    // reads 7, 2, then two strings.
    var frames = new string[reader.ReadInt()];
    for (var i = 0; i < frames.Length; i++) frames[i] = reader.ReadString();
    return new ClrThread(id, frames);
  };

  public static readonly CtxWriteDelegate<ClrThread> Write = (ctx, writer, value) =>
  {
    writer.Write(value.Id);
    writer.Write(value.Frames.Length);
    foreach (var frame in value.Frames) writer.Write(frame);
  };
}
