/*
 * Decorates System.Threading.Tasks.AwaitTaskContinuation values, registered under an exact
 * type-name match, and exposes the continuation's m_action field as a delegate value role.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AwaitTaskContinuationDecorator<TValue> : ObjectValueRoleDecorator<TValue> where TValue : class
  {
    public AwaitTaskContinuationDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    [CanBeNull]
    public IDelegateValueRole<TValue> GetAction()
    {
      // Unlike most lookups in these decorators, the field is fetched with the OrThrow variant,
      // and only the delegate conversion can produce null.
      return this.GetInstanceFieldReferenceOrThrow("m_action", true).AsDelegateSafe(CreationOptions);
    }
    
    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        return new AwaitTaskContinuationDecorator<TValue>(valueRole);
      }

      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Threading.Tasks.AwaitTaskContinuation");
      }
    }
  }
}
