// Stands in for the protocol framework's RdTaskResult: the outcome of a remote call, a value, a cancellation or an error.
using System;

namespace JetBrains.Rd.Tasks
{
  public sealed class RdTaskResult<T>
  {
    private RdTaskResult(RdTaskStatus status, T result, Exception error)
    {
      Status = status;
      Result = result;
      Error = error;
    }

    public RdTaskStatus Status { get; }

    public T Result { get; }

    public Exception Error { get; }

    public static RdTaskResult<T> Success(T result) => new RdTaskResult<T>(RdTaskStatus.Success, result, null);

    public static RdTaskResult<T> Cancelled() => new RdTaskResult<T>(RdTaskStatus.Canceled, default, new OperationCanceledException());

    public static RdTaskResult<T> Faulted(Exception error) => new RdTaskResult<T>(RdTaskStatus.Faulted, default, error);

    public T Unwrap() => Status switch
    {
      RdTaskStatus.Success => Result,
      RdTaskStatus.Canceled => throw new OperationCanceledException(),
      _ => throw Error
    };
  }
}
