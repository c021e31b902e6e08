/*
 * A start and end timestamp pair with value equality.
 */
namespace Mono.Debugging.DebugTime.Models
{
  public readonly struct DebuggerStopInterval
  {
    public DebuggerStopInterval(long startQpc, long endQpc)
    {
      Start = startQpc;
      End = endQpc;
    }

    public long Start { get; }
    public long End { get; }

    /// <summary>
    /// Both ends count as inside, since !(End &lt; point) means point &lt;= End; for Start 10 and
    /// End 20, points 10 and 20 are contained and 21 is not.
    /// </summary>
    public bool Contains(long point) => Start <= point && !(End < point);

    public bool Equals(DebuggerStopInterval other)
    {
      return Start == other.Start && End == other.End;
    }

    public override bool Equals(object obj)
    {
      return obj is DebuggerStopInterval other && Equals(other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        return (Start.GetHashCode() *397) ^ End.GetHashCode();
      }
    }
  }
}
