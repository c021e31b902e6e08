/*
 * Wraps the object role of a System.Collections.Generic.List`1 and reads its items from the
 * private fields of the list in the debugged process. Count reads _size, and the items come from
 * the _items array, or from the optional helper when that field is absent. Elements are references
 * into that array by index. The nested creator, a session component, ties the decorator to List`1
 * and passes the helper on.
 */
using System;
using System.Collections.Generic;
using Autofac;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueRoles.Typed;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List
{
  public class ListDecorator<TValue> : ObjectValueRoleDecorator<TValue> where TValue : class
  {
    [CanBeNull] private readonly IListDecoratorHelper<TValue> myListDecoratorHelper;

    [DebuggerSessionComponent]
    private class DecoratorCreator : IObjectValueRoleDecoratorCreator<TValue>
    {
      [CanBeNull] private readonly IListDecoratorHelper<TValue> myDecoratorHelper;

      public DecoratorCreator([CanBeNull] IListDecoratorHelper<TValue> decoratorHelper = null)
      {
        myDecoratorHelper = decoratorHelper;
      }

      [NotNull]
      [ItemNotNull]
      public IEnumerable<Relation> GetRelations()
      {
        yield return Relation.Is("System.Collections.Generic.List`1");
      }

      [NotNull]
      public IObjectValueRole<TValue> Create([NotNull] IObjectValueRole<TValue> objectValueRole)
      {
        return new ListDecorator<TValue>(objectValueRole, myDecoratorHelper);
      }
    }

    public ListDecorator([NotNull] IObjectValueRole<TValue> valueRole,
      [CanBeNull] IListDecoratorHelper<TValue> listDecoratorHelper) : base(valueRole)
    {
      myListDecoratorHelper = listDecoratorHelper;
    }

    public int Count()
    {
      // GetPrimitive yields the field's value untyped, so Convert.ToInt32 turns it into an int.
      return Convert.ToInt32(this.GetInstanceFieldReferenceOrThrow("_size")
        .AsPrimitive(CreationOptions).GetPrimitive());
    }

    public IValueReference<TValue> ElementAt(int index)
    {
      return GetItemsArray().GetElementReference(index);
    }

    [NotNull]
    public IEnumerable<IValueReference<TValue>> GetElementReferences()
    {
      var items = GetItemsArray();
      // Count is read when enumeration starts, and only the first Count slots are yielded. With an
      // _items array of length 8 and _size 3, indices 0 to 2 come back and the spare capacity is
      // skipped.
      for (int i = 0, count = Count(); i < count; i++)
      {
        yield return items.GetElementReference(i);
      }
    }

    [NotNull]
    private IArrayValueRole<TValue> GetItemsArray()
    {
      var listItems = this.GetInstanceFieldReference("_items");
      if (listItems != null)
      {
        return listItems.AsArray(CreationOptions);
      }

      // The helper is optional, so with no helper and no _items field the lookup ends in the
      // exception below.
      var from = myListDecoratorHelper?.GetItemsArray(this, CreationOptions);
      if (from == null)
      {
        throw new InvalidOperationException("Could not find _items field");
      }

      return from;
    }
  }
}
