using System.Runtime.CompilerServices;

namespace DPA.Core.DataCollector.Dal.V2
{
  /// <summary>
  /// A node of the call tree the collector writes: the instruction pointer of its frame, and the next node, which
  /// is its next sibling, or its parent when the high bit is set (the last sibling of a chain).
  /// </summary>
  public struct CallTreeNode
  {
    private const uint ParentFlag = 0x80000000;

    public ulong Key;
    private uint myNext;

    public CallTreeNode(ulong key, int nextNodeIndex, bool isNextParent)
    {
      Key = key;
      myNext = (uint) nextNodeIndex | (isNextParent ? ParentFlag : 0);
    }

    public int NextNodeIndex => (int) (myNext & ~ParentFlag);

    public bool IsNextParent => (myNext & ParentFlag) != 0;

    /// <summary>
    /// Stack walks point at a node by its byte offset in the call tree section.
    /// </summary>
    public static int GetNodeIndex(uint callTreePtr) => (int) (callTreePtr / (uint) Unsafe.SizeOf<CallTreeNode>());
  }
}
