/*
 * Holds the counter session settings as an immutable value with record-like members: a
 * constructor, init-only properties, ToString, equality operators, hashing and Deconstruct. The
 * six private fields back the six properties one to one. Equality and hashing go field by field,
 * but the two lists and the dictionary are compared by reference, since List and Dictionary do not
 * override Equals.
 */
using System.Text;

namespace DPA.Monitoring.Counters;
public readonly struct CounterProtocolSessionSettings : System.IEquatable<CounterProtocolSessionSettings>
{
  /// <summary>
  /// Backs RefreshInterval; a default-constructed struct leaves this and every other field zero or
  /// null.
  /// </summary>
  private readonly int bv;

  private readonly System.Collections.Generic.List<string> bw;

  private readonly System.Collections.Generic.Dictionary<string, global::System.Guid> bx;

  private readonly System.Collections.Generic.List<string> bz;

  private readonly int ca;

  private readonly int cb;

  public CounterProtocolSessionSettings(int RefreshInterval, System.Collections.Generic.List<string> CountersExpressions, System.Collections.Generic.Dictionary<string, global::System.Guid> CounterProvidersGuids, System.Collections.Generic.List<string> Metrics, int MaxTimeSeries, int MaxHistograms)
  {
    bv = RefreshInterval;
    bw = CountersExpressions;
    bx = CounterProvidersGuids;
    bz = Metrics;
    ca = MaxTimeSeries;
    cb = MaxHistograms;
  }

  /// <summary>
  /// The init setters let object initializers and with-expressions replace one member while the
  /// others keep their values.
  /// </summary>
  public int RefreshInterval
  {
    get => bv;
    init { bv = value; }
  }

  public System.Collections.Generic.List<string> CountersExpressions
  {
    get => bw;
    init { bw = value; }
  }

  public System.Collections.Generic.Dictionary<string, global::System.Guid> CounterProvidersGuids
  {
    get => bx;
    init { bx = value; }
  }

  public System.Collections.Generic.List<string> Metrics
  {
    get => bz;
    init { bz = value; }
  }

  public int MaxTimeSeries
  {
    get => ca;
    init { ca = value; }
  }

  public int MaxHistograms
  {
    get => cb;
    init { cb = value; }
  }

  /// <summary>
  /// With RefreshInterval 1000 and MaxHistograms 10 the output reads like
  /// CounterProtocolSessionSettings { RefreshInterval = 1000, CountersExpressions =
  /// System.Collections.Generic.List`1[System.String], ..., MaxHistograms = 10 }.
  /// </summary>
  public override string ToString()
  {
    global::System.Text.StringBuilder a = new global::System.Text.StringBuilder();
    a.Append("CounterProtocolSessionSettings");
    a.Append(" { ");
    // PrintMembers always returns true, so a space always precedes the closing brace.
    if (PrintMembers(a))
    {
      a.Append(' ');
    }
    a.Append('}');
    return a.ToString();
  }

  private bool PrintMembers(global::System.Text.StringBuilder builder)
  {
    builder.Append("RefreshInterval = ");
    builder.Append(RefreshInterval.ToString());
    builder.Append(", CountersExpressions = ");
    // Append(object) writes the collection's ToString, which for List and Dictionary is the type
    // name rather than the items; a null collection appends nothing.
    builder.Append(CountersExpressions);
    builder.Append(", CounterProvidersGuids = ");
    builder.Append(CounterProvidersGuids);
    builder.Append(", Metrics = ");
    builder.Append(Metrics);
    builder.Append(", MaxTimeSeries = ");
    builder.Append(MaxTimeSeries.ToString());
    builder.Append(", MaxHistograms = ");
    builder.Append(MaxHistograms.ToString());
    return true;
  }

  public static bool operator !=(CounterProtocolSessionSettings left, CounterProtocolSessionSettings right)
  {
    return !(left == right);
  }

  public static bool operator ==(CounterProtocolSessionSettings left, CounterProtocolSessionSettings right)
  {
    return left.Equals(right);
  }

  public override int GetHashCode()
  {
    // Folds the six field hashes left to right, multiplying the running value by -1521134295
    // before adding the next; a null collection hashes as 0, and a non-null one by its identity.
    return ((((global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(bv) * -1521134295 + global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<string>>.Default.GetHashCode(bw)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.Dictionary<string, global::System.Guid>>.Default.GetHashCode(bx)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<string>>.Default.GetHashCode(bz)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(ca)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(cb);
  }

  public override bool Equals(object obj)
  {
    return obj is CounterProtocolSessionSettings other && Equals(other);
  }

  public bool Equals(CounterProtocolSessionSettings other)
  {
    // Two settings built from separate lists holding the same strings are unequal here; only the
    // same list and dictionary instances, together with equal ints, make them equal.
    return global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(bv, other.bv) && global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<string>>.Default.Equals(bw, other.bw) && global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.Dictionary<string, global::System.Guid>>.Default.Equals(bx, other.bx) && global::System.Collections.Generic.EqualityComparer<global::System.Collections.Generic.List<string>>.Default.Equals(bz, other.bz) && global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(ca, other.ca) && global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(cb, other.cb);
  }

  /// <summary>
  /// Lets callers unpack all six members in constructor order, as in var (interval, exprs, guids,
  /// metrics, series, histograms) = settings.
  /// </summary>
  public void Deconstruct(out int RefreshInterval, out System.Collections.Generic.List<string> CountersExpressions, out System.Collections.Generic.Dictionary<string, global::System.Guid> CounterProvidersGuids, out System.Collections.Generic.List<string> Metrics, out int MaxTimeSeries, out int MaxHistograms)
  {
    RefreshInterval = this.RefreshInterval;
    CountersExpressions = this.CountersExpressions;
    CounterProvidersGuids = this.CounterProvidersGuids;
    Metrics = this.Metrics;
    MaxTimeSeries = this.MaxTimeSeries;
    MaxHistograms = this.MaxHistograms;
  }
}
