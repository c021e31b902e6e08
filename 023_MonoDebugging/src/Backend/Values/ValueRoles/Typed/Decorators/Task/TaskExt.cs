/*
 * Adds state tests to TaskDecorator, each checking bits of the masked state returned by GetState.
 */
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task
{
  public static class TaskExt
  {
    public static bool IsCompleted<T>(this TaskDecorator<T> taskObject) where T : class
    {
      // True when the state has at least one CompletedMask bit set; NotCompleted is its exact
      // negation.
      return taskObject.GetState().HasAny(TaskStateFlags.CompletedMask);
    }

    public static bool NotCompleted<T>(this TaskDecorator<T> taskObject) where T : class
    {
      return !taskObject.IsCompleted();
    }

    public static bool IsWaitingOnChildren<T>(this TaskDecorator<T> taskObject) where T : class
    {
      return taskObject.GetState().HasAny(TaskStateFlags.WaitingOnChildren);
    }
  }
}
