/*
 * Base for sources of debug interval borders. Subclasses implement Start and call OpenInterval and
 * CloseInterval, which fire signals that IntervalOpened and IntervalClosed subscribers receive.
 * GetDelay is zero unless overridden.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;
using Mono.Debugging.DebugTime.Models;

namespace Mono.Debugging.DebugTime.IntervalProviders
{
  public abstract class DebugIntervalsProvider : IDebugIntervalsProvider
  {
    readonly Signal<IntervalBorder> myIntervalOpenedSignal = new Signal<IntervalBorder>();
    readonly Signal<IntervalBorder> myIntervalClosedSignal = new Signal<IntervalBorder>();

    public abstract void Start(Lifetime lifetime);

    /// <summary>
    /// Exposed as ISource, so outside code can subscribe but cannot fire.
    /// </summary>
    public ISource<IntervalBorder> IntervalOpened => myIntervalOpenedSignal;
    public ISource<IntervalBorder> IntervalClosed => myIntervalClosedSignal;

    public virtual TimeSpan GetDelay() => TimeSpan.Zero;

    protected void OpenInterval(IntervalBorder interval) => myIntervalOpenedSignal.Fire(interval);
    protected void CloseInterval(IntervalBorder interval) => myIntervalClosedSignal.Fire(interval);
  }
}
