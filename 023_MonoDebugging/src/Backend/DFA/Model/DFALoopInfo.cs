using System.Collections.Generic;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// A loop prediction met: what the loop tracker keeps of it.
  /// </summary>
  public class DFALoopInfo
  {
    public DFALoopInfo(int id, DFALoopIterationInfo parentLoopIterationInfo)
    {
      ID = id;
      ParentLoopIterationInfo = parentLoopIterationInfo;
    }

    public int ID { get; }

    /// <summary>The iteration of the enclosing loop this loop runs in; null for a loop in no other.</summary>
    public DFALoopIterationInfo ParentLoopIterationInfo { get; }

    /// <summary>The iterations met so far, first to last.</summary>
    public readonly List<DFALoopIterationInfo> myIterations = new();

    public int IterationCount => myIterations.Count;

    /// <summary>Set when the first before-iteration call is to be swallowed, as the first iteration was counted already.</summary>
    public bool myIgnoreFirstBeforeIterationCall;

    public int LineAfterCondition { get; private set; }
    public int ColumnAfterCondition { get; private set; }

    public void SetLineAndColumnAfterCondition(int line, int column)
    {
      LineAfterCondition = line;
      ColumnAfterCondition = column;
    }
  }

  /// <summary>One iteration of a loop.</summary>
  public class DFALoopIterationInfo
  {
    public DFALoopIterationInfo(DFALoopInfo loop) => MyLoop = loop;

    public DFALoopInfo MyLoop { get; }
  }
}
