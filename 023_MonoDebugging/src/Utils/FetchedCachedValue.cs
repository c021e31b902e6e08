using System;
using JetBrains.Annotations;
using JetBrains.Diagnostics.StringInterpolation;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Utils;

public class FetchedCachedValue<TValue>(Func<IValueFetchOptions, TValue> creator, [CanBeNull] Func<TValue, bool> isValidCheck = null)
  : CachedValueBase<TValue, IValueFetchOptions>(creator)
  where TValue : class
{
  private static readonly ILogger ourLog = Logger.GetLogger(typeof(FetchedCachedValue<>));

  /// <summary>
  /// Decides when a value computed under older fetch options should be rebuilt, based on whether it
  /// failed and how the options changed.
  /// </summary>
  protected override bool UpdateIsNeeded(ValueHolder cachedValue, IValueFetchOptions newParameter)
  {
    var oldParameter = cachedValue.Parameter;

    if (cachedValue.IsFail)
    {
      var cause = cachedValue.ExceptionDispatchInfo.SourceException;
      //  EvaluatorAbortedException -- because something else aborted the computation
      if (cause is EvaluatorAbortedException)
        return true;

      if (cause.IsOperationCanceled() || cause is TimeOutException)
      {
        // eval_options.AllowTargetInvoke was changed, probably because thread finally stopped
        if (oldParameter.AllowTargetInvoke == false && newParameter.AllowTargetInvoke)
        {
          ourLog.Trace("AllowTargetInvoke changed to true. Recalculating value.");
          return true;
        }

        // If we increased the timeout, also retry
        if (oldParameter.EvaluationTimeout < newParameter.EvaluationTimeout)
        {
          ourLog.Trace($"EvaluationTimeout was `{oldParameter.EvaluationTimeout}`, now `{newParameter.EvaluationTimeout}`. Recalculating value.");
          return true;
        }

        // Same option, don't retry.
        return false;
      }

      // other exceptions can be because of eval_options, so always recalculate
      ourLog.Trace("Previously calculated value is an exception. Recalculating value.");
      return true;
    }

    // eval_options.AllowTargetInvoke was changed, probably because thread finally stopped
    if (oldParameter.AllowTargetInvoke == false && newParameter.AllowTargetInvoke)
    {
      ourLog.Trace("AllowTargetInvoke changed to true. Recalculating value.");
      return true;
    }

    // Normal Value and has isValidCheck
    if (isValidCheck?.Invoke(cachedValue.Value) == false)
    {
      ourLog.Trace("isValidCheck returned false. Recalculating value.");
      return true;
    }

    return false;
  }
}
