/*
 * Decorates compiler-generated async state machines so their builder, current state and MoveNext
 * method can be read. The creator is registered for any type implementing IAsyncStateMachine. It
 * declines unless the type is hereditarily compiler generated, and it picks the async-iterator
 * subclass when the type implements IAsyncEnumerator`1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators
{
  public class AsyncStateMachineDecorator<TValue> : ObjectValueRoleDecorator<TValue>, IAsyncStateMachineDecorator where TValue : class
  {
    public AsyncStateMachineDecorator([NotNull] IObjectValueRole<TValue> valueRole) : base(valueRole)
    {
    }

    public IAsyncTaskMethodBuilder<TValue> GetBuilder()
    {
      return this.GetInstanceFieldReferenceOrThrow("<>t__builder", false).AsTypedObject<IAsyncTaskMethodBuilder<TValue>, TValue>(CreationOptions);
    }

    public long Id => UniqueId;

    public int GetState()
    {
      // A null primitive in <>1__state becomes -1 before conversion, and Convert.ToInt32 throws if
      // the stored value is outside the int range.
      return Convert.ToInt32(this.GetInstanceFieldReferenceOrThrow("<>1__state", true).AsPrimitive(CreationOptions).GetPrimitive() ?? -1);
    }

    [CanBeNull]
    public IMetadataMethodLite GetMoveNextMethod()
    {
      // Matches by name alone and takes the first method named MoveNext, giving null when there is
      // none.
      return Type.GetMethods().FirstOrDefault(x => x.Name == "MoveNext");
    }
    
    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      public IObjectValueRole<TValue> Create(IObjectValueRole<TValue> valueRole)
      {
        var type = valueRole.Type;
        // Returning null makes the factory fall back to the undecorated role.
        if (!type.IsHereditaryCompilerGenerated())
          return null;
        
        return !IsAsyncIterator(type) ? new AsyncStateMachineDecorator<TValue>(valueRole) : new AsyncIteratorStateMachineDecorator<TValue>(valueRole);
      }

      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Implements("System.Runtime.CompilerServices.IAsyncStateMachine");
      }

      private static bool IsAsyncIterator(IMetadataTypeLite type)
      {
        return type.ImplementedInterfaces.Any(x => x.GetGenericTypeDefinition().FullName == "System.Collections.Generic.IAsyncEnumerator`1");
      }
    }
  }
}
