/*
 * An immutable window over a sequence, given as a start index and an item count.
 */
namespace Mono.Debugging.Client.HeapView
{
  public readonly struct Paging
  {
    public Paging(int startIndex, int count)
    {
      StartIndex = startIndex;
      Count = count;
    }

    public int StartIndex { get; }

    public int Count { get; }
  }
}
