// Stand-in for the platform's two-way map: each left key maps to one right key and back.
using System.Collections;
using System.Collections.Generic;

namespace JetBrains.Util.dataStructures
{
  public class BidirectionalMapOnDictionary<TLeft, TRight> : IEnumerable<KeyValuePair<TLeft, TRight>>
  {
    private readonly Dictionary<TLeft, TRight> myLeftToRight = new Dictionary<TLeft, TRight>();
    private readonly Dictionary<TRight, TLeft> myRightToLeft = new Dictionary<TRight, TLeft>();

    public ICollection<TLeft> LeftKeys => myLeftToRight.Keys;

    /// <summary>Maps the pair; a key already mapped on either side loses its old mapping.</summary>
    public void Add(TLeft left, TRight right)
    {
      if (myLeftToRight.TryGetValue(left, out var oldRight)) myRightToLeft.Remove(oldRight);
      if (myRightToLeft.TryGetValue(right, out var oldLeft)) myLeftToRight.Remove(oldLeft);
      myLeftToRight[left] = right;
      myRightToLeft[right] = left;
    }

    public bool TryGetRightByLeft(TLeft left, out TRight right) => myLeftToRight.TryGetValue(left, out right);

    public bool TryGetLeftByRight(TRight right, out TLeft left) => myRightToLeft.TryGetValue(right, out left);

    /// <summary>Removes the pair only when the two keys are mapped to each other.</summary>
    public bool RemoveMapping(TLeft left, TRight right)
    {
      if (!myLeftToRight.TryGetValue(left, out var mapped) || !EqualityComparer<TRight>.Default.Equals(mapped, right)) return false;
      myLeftToRight.Remove(left);
      myRightToLeft.Remove(right);
      return true;
    }

    public IEnumerator<KeyValuePair<TLeft, TRight>> GetEnumerator() => myLeftToRight.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
