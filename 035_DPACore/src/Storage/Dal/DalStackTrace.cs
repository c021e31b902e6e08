using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored stack: its frames' ids, innermost first; an empty id stands for a frame that was not resolved.
  /// </summary>
  public readonly record struct DalStackTrace(StackFrameId[] StackFrames);
}
