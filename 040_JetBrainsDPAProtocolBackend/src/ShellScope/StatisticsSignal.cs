using JetBrains.Core;
using JetBrains.Rd.Impl;
using DPA.Core.Model;
using DPA.Core.ShellComponents;

namespace JetBrains.DPA.Protocol.Backend.ShellScope;

/// <summary>
/// Thin wrappers fixing the payload shape of statistics signals, so callers pass separate values
/// instead of building tuples.
/// </summary>
internal readonly struct StatisticsSignal
{
  private readonly RdSignal<StatisticsSessionId> mySignal;

  public StatisticsSignal(RdSignal<StatisticsSessionId> signal)
  {
    mySignal = signal;
  }

  public void Fire(StatisticsSessionId id)
  {
    mySignal.Fire(id);
  }
}

internal readonly struct StatisticsSignal2
{
  private readonly RdSignal<(StatisticsSessionId id, StatisticsSessionId newId)> mySignal;

  public StatisticsSignal2(RdSignal<(StatisticsSessionId id, StatisticsSessionId newId)> signal)
  {
    mySignal = signal;
  }

  public void Fire(StatisticsSessionId id, StatisticsSessionId newId)
  {
    mySignal.Fire((id, newId));
  }
}

internal readonly struct StatisticsSignal<T>
{
  private readonly RdSignal<(StatisticsSessionId id, T data)> mySignal;

  public StatisticsSignal(RdSignal<(StatisticsSessionId id, T data)> signal)
  {
    mySignal = signal;
  }

  public void Fire(StatisticsSessionId id, T data)
  {
    mySignal.Fire((id, data));
  }
}

internal readonly struct StatisticsSignal<T1, T2>
{
  private readonly RdSignal<(StatisticsSessionId id, T1 p1, T2 p2)> mySignal;

  public StatisticsSignal(RdSignal<(StatisticsSessionId id, T1 p1, T2 p2)> signal)
  {
    mySignal = signal;
  }

  public void Fire(StatisticsSessionId id, T1 p1, T2 p2)
  {
    mySignal.Fire((id, p1, p2));
  }
}

/// <summary>
/// Mutable struct: Fire clears the signal, so one copy fires at most once, but each copy of the
/// struct fires independently.
/// </summary>
internal struct SolutionStatisticsSignalOnce
{
  private RdSignal<Unit> mySignal;

  public SolutionStatisticsSignalOnce(RdSignal<Unit> signal)
  {
    mySignal = signal;
  }

  public void Fire()
  {
    // Null either from construction with null or after the first Fire; later calls do nothing.
    if (mySignal == null) return;
    mySignal.Fire(Unit.Instance);
    mySignal = null;
  }
}

/// <summary>
/// Pairs the signal with a per-issue-type flag vector created at construction.
/// </summary>
internal readonly struct SolutionStatisticsSignalWithIssueTypeOnce
{
  private readonly RdSignal<IssueType> mySignal;
  private readonly global::DPA.Core.Assembler.IssueTypeVector<bool> myReportedIssueTypes;

  public SolutionStatisticsSignalWithIssueTypeOnce(RdSignal<IssueType> signal)
  {
    mySignal = signal;
    myReportedIssueTypes = new global::DPA.Core.Assembler.IssueTypeVector<bool>();
  }
}

/// <summary>
/// Like SolutionStatisticsSignalOnce but carries a session id; only the first Fire on this copy
/// sends it.
/// </summary>
internal struct StatisticsSignalOnce
{
  private RdSignal<StatisticsSessionId> mySignal;

  public StatisticsSignalOnce(RdSignal<StatisticsSessionId> signal)
  {
    mySignal = signal;
  }

  public void Fire(StatisticsSessionId id)
  {
    if (mySignal == null) return;
    mySignal.Fire(id);
    mySignal = null;
  }
}

/// <summary>
/// Holds a per-issue-type flag vector alongside a signal carrying session id and issue type.
/// </summary>
internal readonly struct StatisticsSignalWithIssueTypeOnce
{
  private readonly RdSignal<(StatisticsSessionId id, IssueType type)> mySignal;
  private readonly global::DPA.Core.Assembler.IssueTypeVector<bool> myReportedIssueTypes;

  public StatisticsSignalWithIssueTypeOnce(
    RdSignal<(StatisticsSessionId id, IssueType type)> signal)
  {
    mySignal = signal;
    myReportedIssueTypes = new global::DPA.Core.Assembler.IssueTypeVector<bool>();
  }
}
