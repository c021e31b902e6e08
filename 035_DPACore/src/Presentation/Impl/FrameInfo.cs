using System.Collections.Generic;
using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// A user-code stack frame of the active issues, with the issues whose stacks pass through it and the method its
  /// frame calls next (null at the top of the stack).
  /// </summary>
  public class FrameInfo
  {
    public FrameInfo(StackFrame frame, Method nextFrameMethod)
    {
      Id = frame.Id;
      SequencePoint = frame.SequencePoint;
      UserMethod = frame.UserMethod;
      NextFrameMethod = nextFrameMethod;
    }

    public StackFrameId Id { get; }
    public SequencePoint SequencePoint { get; }
    public Method UserMethod { get; }
    public Method NextFrameMethod { get; }
    public List<Issue> Issues { get; } = new List<Issue>();

    public override string ToString() => $"{Id} {UserMethod?.NameParts}";
  }
}
