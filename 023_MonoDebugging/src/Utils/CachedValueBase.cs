/*
 * Memoizes a creator function's result for the last parameter, storing either the value or the
 * captured exception in a ValueHolder. Get recomputes only when nothing is cached or the
 * subclass's UpdateIsNeeded says so. Reset clears the cache so the next Get recomputes.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Mono.Debugging.Utils;

public abstract class CachedValueBase<TValue, TParameter>
{
  private readonly Func<TParameter, TValue> myCreator;
  private ValueHolder? myCurrentValue;

  protected CachedValueBase(Func<TParameter, TValue> creator) => myCreator = creator;

  protected abstract bool UpdateIsNeeded(ValueHolder cachedValue, TParameter newParameter);

  public TValue Get(TParameter parameter)
  {
    if (!myCurrentValue.HasValue || UpdateIsNeeded(myCurrentValue.Value, parameter))
    {
      myCurrentValue = Call(parameter);
    }

    var value = myCurrentValue.Value;
    // A cached failure is rethrown on every Get, with its original stack trace, until
    // UpdateIsNeeded or Reset forces a recompute.
    if (value.ExceptionDispatchInfo != null)
      value.ExceptionDispatchInfo.Throw();
    
    return value.Value;
  }

  public void Reset() => myCurrentValue = null;

  protected ValueHolder Call(TParameter parameter)
  {

    try
    {
      var value = myCreator(parameter);
      return new ValueHolder(parameter, value);
    }
    catch (Exception e)
    {
      return new ValueHolder(parameter, ExceptionDispatchInfo.Capture(e));
    }
  }

  protected readonly struct ValueHolder(TParameter parameter, ExceptionDispatchInfo exceptionDispatchInfo)
  {
    public readonly TParameter Parameter = parameter;
    public readonly TValue Value = default!;
    public readonly ExceptionDispatchInfo ExceptionDispatchInfo = exceptionDispatchInfo;
    /// <summary>
    /// IsFail defaults to true and only the value constructor clears it, so a holder built from an
    /// exception is marked as failed.
    /// </summary>
    public readonly bool IsFail = true;

    public ValueHolder(TParameter parameter, TValue value) : this(parameter, (ExceptionDispatchInfo)null)
    {
      Value = value;
      IsFail = false;
    }
  }
}
