/*
 * Holds a breakpoint-like event's settings and runtime counters: whether it is enabled, an
 * optional condition and trace expression, the hit action, a hit-count mode with its target, and a
 * thread id. VerifyBreakActionOnHit inspects the hit action when the event is hit and may raise
 * HitWhenDisabled.
 */
using System;

namespace Mono.Debugging.Client
{
  public class BreakEvent
  {
    bool myEnabled = true;
    EvaluationExpression myConditionExpression;
    HitAction myHitAction = HitAction.Break;
    bool myShouldNotifyHitWhenDisabled;
    EvaluationExpression myTraceExpression;
    int myHitCount;
    string myLastTraceValue;
    long myThreadIdToStop;

    public bool Enabled
    {
      get => myEnabled;
      set
      {
        myEnabled = value;
        // Raised on every assignment, even when the new value equals the old one.
        EnableStatusChanged?.Invoke(myEnabled);
      }
    }

    public EvaluationExpression TraceExpression
    {
      get => myTraceExpression;
      set => myTraceExpression = value;
    }

    public bool IsTraceBreakpoint => TraceExpression != null;

    public string LastTraceValue
    {
      get => myLastTraceValue;
      // Only code in this assembly can set it; BreakEventInfo.UpdateLastTraceValue writes it here.
      internal set => myLastTraceValue = value;
    }

    public HitAction HitAction
    {
      get => myHitAction;
      set => myHitAction = value;
    }

    public HitCountMode HitCountMode { get; set; }

    public int HitCount
    {
      get => myHitCount;
      set => myHitCount = value;
    }

    public long ThreadIdToStop
    {
      get => myThreadIdToStop;
      set => myThreadIdToStop = value;
    }

    public int CurrentHitCount { get; set; }

    public bool ShouldNotifyHitWhenDisabled
    {
      get => myShouldNotifyHitWhenDisabled;
      set => myShouldNotifyHitWhenDisabled = value;
    }

    public EvaluationExpression ConditionExpression
    {
      get => myConditionExpression;
      set => myConditionExpression = value;
    }

    public bool IsConditionalBreakpoint => ConditionExpression != null;

    public bool NonUserBreakpoint { get; set; }

    public event Action<bool> EnableStatusChanged;

    public event Action HitWhenDisabled;

    public bool VerifyBreakActionOnHit()
    {
      // True only when the Break bit is clear in HitAction, so the default HitAction.Break yields
      // false and never raises HitWhenDisabled.
      var verified = (HitAction & HitAction.Break) == 0;
      if (verified && ShouldNotifyHitWhenDisabled)
        HitWhenDisabled?.Invoke();
      return verified;
    }

    public override string ToString()
    {
      return "BreakEvent";
    }
  }
}
