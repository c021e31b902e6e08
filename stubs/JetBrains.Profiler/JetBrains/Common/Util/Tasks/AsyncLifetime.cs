// Stands in for the profiler libraries' lifetime of asynchronous work: its token is cancelled when the parent
// lifetime ends; tasks started through it are handed back as they run.
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.Tasks;

public class AsyncLifetime
{
  private readonly CancellationTokenSource myCancellation = new CancellationTokenSource();
  private readonly Lifetime myParent;

  public AsyncLifetime(Lifetime parent, string id)
  {
    Id = id;
    myParent = parent;
    if (!parent.TryOnTermination(myCancellation.Cancel))
      myCancellation.Cancel();
  }

  public string Id { get; }

  /// <summary>Work bound to the plain lifetime ends with the parent, as the token is cancelled.</summary>
  public static implicit operator Lifetime(AsyncLifetime lifetime) => lifetime.myParent;

  public CancellationToken Token => myCancellation.Token;

  public Task TrackTask(Func<Task> start) => Token.IsCancellationRequested ? Task.FromCanceled(Token) : start();

  public Task<T> TrackTask<T>(Func<Task<T>> start) => Token.IsCancellationRequested ? Task.FromCanceled<T>(Token) : start();
}
