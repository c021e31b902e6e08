/*
 * Turns Soft debugger command failures raised inside a callback into value errors for the client.
 * IsCommandException decides whether an exception counts by looking through inner exceptions and
 * aggregates, and both HandlingCommandErrors overloads use it as a catch filter, so any other
 * exception passes through unchanged.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Soft.Values.ValueRoles;

namespace Mono.Debugging.Soft.Values
{
  public static class MirrorExceptionUtil
  {
    /// <param name="func">This action should contains all evaluation errors handling</param>
    public static void HandlingCommandErrors([NotNull] [InstantHandle] Action func,
      [CanBeNull] [InstantHandle] Func<string, Exception> exceptionProvider = null)
    {
      // Wraps the action in a function that returns null, so both overloads share one catch path.
      HandlingCommandErrors<object>(() =>
      {
        func();
        return null;
      }, exceptionProvider);
    }

    /// <param name="func">This function should contains all evaluation errors handling</param>
    public static T HandlingCommandErrors<T>([NotNull] [InstantHandle] Func<T> func,
      [CanBeNull] [InstantHandle] Func<string, Exception> exceptionProvider = null)
    {
      try
      {
        return func();
      }
      catch (Exception ex) when (ex.IsCommandException(out var errorCode))
      {
        if (exceptionProvider != null)
          throw exceptionProvider(ex.Message);
        // The message comes from the caught outer exception, even when the command exception was
        // found on an inner one.
        throw ValueErrors.ValueError(ex.Message);
      }
    }

    public static bool IsCommandException(this Exception exception, out ErrorCode errorCode)
    {
      errorCode = 0;
      switch (exception)
      {
        case null:
          return false;
        case CommandException commandException:
          errorCode = commandException.ErrorCode;
          return true;
        // An aggregate counts only if every inner exception counts; errorCode keeps the code of
        // the last inner exception checked.
        case AggregateException aggregateException:
        {
          if (aggregateException.InnerExceptions.Count == 0)
            return false;
          foreach (var ex in aggregateException.InnerExceptions)
          {
            if (!ex.IsCommandException(out errorCode))
              return false;
          }

          return true;
        }
        default:
          // Walks down the InnerException chain; a missing inner exception reaches the null case
          // and ends with false.
          return exception.InnerException.IsCommandException(out errorCode);
      }
    }
  }
}
