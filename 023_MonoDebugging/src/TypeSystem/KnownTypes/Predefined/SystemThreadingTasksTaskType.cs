using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Marshallable;
using Mono.Debugging.MetadataLite.API.Selectors;

namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

/// <summary>
/// Known type bound to the "System.Threading.Tasks.Task" name in the debuggee's domain; its instance methods are
/// called on a task value of the debuggee.
/// </summary>
public class SystemThreadingTasksTaskType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Threading.Tasks.Task", domainTypes)
  where TValue : class
{
  /// <summary>The task value as the target of this type's instance methods; null when the value is no object.</summary>
  [CanBeNull]
  public TaskInstance Instance([NotNull] IStackFrame frame, [NotNull] IValueFetchOptions options, [NotNull] TValue task) =>
    new SimpleValueReference<TValue>(task, frame, DomainTypes.KnownTypes.RoleFactory).AsObjectSafe(options) is { } role
      ? new TaskInstance(this, frame, options, role)
      : null;

  public class TaskInstance(SystemThreadingTasksTaskType<TValue> type, IStackFrame frame, IValueFetchOptions options, IObjectValueRole<TValue> task)
  {
    /// <summary>Task.SetNotificationForWaitCompletion(enabled) on the task, as an unstarted call.</summary>
    [MustUseReturnValue]
    public ICallable<TValue> SetNotificationForWaitCompletion(bool enabled) =>
      type.ReifiedType.MetadataType.GetMethods().Single(MethodSelectors.Task_SetNotificationForWaitCompletion_Bool.Filter)
        .ToInstanceCallable(task, ValueMarshallers.Value(type.DomainTypes.KnownTypes.ValueFactory.CreatePrimitive(frame, options, enabled)));
  }
}
