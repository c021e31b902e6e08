/*
 * Wraps a debuggee object whose runtime type is TaskFactory+CompleteOnCountdownPromise, in its
 * generic or non-generic form, so the debugger can list the tasks that object holds. The nested
 * creator is a session component. It declares both type relations and builds the decorator. It
 * passes along the value factory that the TaskDecorator base needs.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

public class CompleteOnCountdownPromiseDecorator<TValue> : TaskDecorator<TValue>
  where TValue : class
{
  public CompleteOnCountdownPromiseDecorator([NotNull] IObjectValueRole<TValue> valueRole,
    IValueFactory<TValue> valueFactory)
    : base(valueRole, valueFactory)
  {
  }

  /// <summary>
  /// Lazy: nothing is read from the debuggee until the sequence is enumerated. If "_tasks" is not
  /// an array, the sequence is empty. Elements along the first dimension that do not convert to a
  /// task, such as null slots, are skipped rather than yielded.
  /// </summary>
  public IEnumerable<TaskDecorator<TValue>> GetContinuationTasks()
  {
    var array = this.GetInstanceFieldReferenceOrThrow("_tasks").AsArraySafe(CreationOptions);
    if (array == null) yield break;

    for (var i = 0; i < array.Dimensions[0]; i++)
    {
      var task = array.GetElementReference(i).AsTaskSafe(CreationOptions);
      if (task != null) yield return task;
    }
  }

  #region Decorator creator

  [DebuggerSessionComponent]
  // ReSharper disable once ClassNeverInstantiated.Local
  private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
  {
    private IValueFactory<TValue> myValueFactory;

    public DecoratorCreator(IValueFactory<TValue> valueFactory)
    {
      myValueFactory = valueFactory;
    }

    public IEnumerable<Relation> GetRelations()
    {
      yield return Relation.Is("System.Threading.Tasks.TaskFactory+CompleteOnCountdownPromise");
      yield return Relation.Is("System.Threading.Tasks.TaskFactory+CompleteOnCountdownPromise`1");
    }

    public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
    {
      return new CompleteOnCountdownPromiseDecorator<TValue>(valueRole, myValueFactory);
    }
  }

  #endregion
}
