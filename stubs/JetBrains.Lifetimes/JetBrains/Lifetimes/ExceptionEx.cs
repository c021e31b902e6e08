// Stands in for the lifetimes library's exception extensions: whether an exception means cancellation.
using System;
using System.Linq;

namespace JetBrains.Lifetimes
{
  public static class ExceptionEx
  {
    /// <summary>True for a cancellation, also when wrapped in an aggregate of cancellations only.</summary>
    public static bool IsOperationCanceled(this Exception exception) => exception switch
    {
      OperationCanceledException => true,
      AggregateException aggregate => aggregate.InnerExceptions.Count > 0 && aggregate.InnerExceptions.All(IsOperationCanceled),
      _ => false
    };
  }
}
