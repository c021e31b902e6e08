/*
 * Declares a runner that starts a read activity from a context and start, run and completed
 * callbacks. It takes a lifetime and a task completion source and returns a task of Missing.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting
{
  public interface IReadActivityRunner
  {
    Task<Missing> Start (Lifetime interruptionLifetime, TaskCompletionSource<Missing> taskCompletionSource, ReadActivityContext context, Action<ReadActivityContext> actionStart, Action<ReadActivityContext> actionRun, Action<ReadActivityContext> actionCompleted);
  }
}
