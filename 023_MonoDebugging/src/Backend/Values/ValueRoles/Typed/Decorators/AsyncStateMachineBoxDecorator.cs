/*
 * Treats an AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1 value as a task, since it derives from
 * TaskDecorator, and also exposes the state machine it boxes. The nested creator is a session
 * component that receives an IValueFactory and hands it to each decorator it builds, because the
 * TaskDecorator base constructor takes it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncStateMachineBoxDecorator<TValue> : TaskDecorator<TValue> where TValue : class
  {
    public AsyncStateMachineBoxDecorator([NotNull] IObjectValueRole<TValue> valueRole,
                                         IValueFactory<TValue> valueFactory) : base(valueRole, valueFactory)
    {
    }

    [CanBeNull]
    public AsyncStateMachineDecorator<TValue> GetStateMachine()
    {
      // The field lookup here is the OrThrow variant with no null check before the conversion, so
      // a null result comes from the Safe conversion.
      return this.GetInstanceFieldReferenceOrThrow("StateMachine", true).AsStateMachineSafe(CreationOptions);
    }

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      private IValueFactory<TValue> myValueFactory;

      public DecoratorCreator(IValueFactory<TValue> valueFactory)
      {
        myValueFactory = valueFactory;
      }

      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Runtime.CompilerServices.AsyncTaskMethodBuilder`1+AsyncStateMachineBox`1");
      }

      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AsyncStateMachineBoxDecorator<TValue>(valueRole, myValueFactory);
      }
    }
  }
}
