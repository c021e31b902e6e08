/*
 * Picks at most one decorator for an object value role by matching its type names against the
 * names that the session's IObjectValueRoleDecoratorCreator instances register. At construction,
 * each creator's relations are indexed into one map per relation kind. Decorate walks the class
 * chain for an Is match and then the implemented interfaces for an Implements match, using the
 * first creator found. If nothing matches or the creator returns null, the original role comes
 * back undecorated.
 */
using System;
using System.Collections.Generic;
using Autofac;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed
{
  [DebuggerSessionComponent]
  public class ObjectValueRoleDecoratorFactory<TValue> where TValue : class
  {
    private readonly RelationsManager myRelationsManager = new();

    public ObjectValueRoleDecoratorFactory([NotNull] IEnumerable<IObjectValueRoleDecoratorCreator<TValue>> providers)
    {
      foreach (var provider in providers)
      {
        // Dictionary.Add throws if two creators register the same name under the same relation
        // kind, so names must be unique per kind.
        myRelationsManager.AddCreator(provider);
      }
    }

    [NotNull]
    public IObjectValueRole<TValue> Decorate([NotNull] IObjectValueRole<TValue> role)
    {
      var type = role.ReifiedType?.MetadataType;
      if (type == null)
        return role;

      return GetCreatorForType(type)?.Create(role) ?? role;
    }

    [CanBeNull]
    private IObjectValueRoleDecoratorCreator<TValue> GetCreatorForType([NotNull] IMetadataTypeLite typeLite)
    {
      if (myRelationsManager.IsEmpty())
        return null;

      // Walking from the type up through BaseType means a derived type with no entry of its own is
      // matched through its nearest registered base.
      for (var metadataType = typeLite; metadataType != null; metadataType = metadataType.BaseType)
      {
        // Generic types are compared by the full name of their definition, so a constructed
        // AsyncTaskMethodBuilder<int> looks up AsyncTaskMethodBuilder`1.
        var typeName = metadataType.GetGenericTypeDefinition().FullName!;
        var result = myRelationsManager.GetCreator(typeName, RelationType.Is);
        if (result != null)
          return result;
      }

      foreach (var metadataTypeLite in typeLite.ImplementedInterfaces)
      {
        var implementedTypeName = metadataTypeLite.GetGenericTypeDefinition().FullName!;
        var result = myRelationsManager.GetCreator(implementedTypeName, RelationType.Implements);
        if (result != null)
          return result;
      }

      return null;
    }

    private class RelationsManager
    {
      public bool IsEmpty() => myMap.Count == 0;

      public void AddCreator([NotNull] IObjectValueRoleDecoratorCreator<TValue> decoratorCreator)
      {
        foreach (var relation in decoratorCreator.GetRelations())
        {
          var map = GetMapByRelation(relation.Type);
          map.Add(relation.Reference, decoratorCreator);
        }
      }

      [CanBeNull]
      public IObjectValueRoleDecoratorCreator<TValue> GetCreator([NotNull] string name, RelationType relationType)
      {
        return GetMapByRelation(relationType).GetValueOrDefault(name);
      }

      [NotNull]
      private Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>> GetMapByRelation(RelationType relationType)
      {
        if (!myMap.ContainsKey(relationType))
          myMap.Add(relationType, new Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>>(StringComparer.Ordinal));

        return myMap[relationType];
      }

      private readonly Dictionary<RelationType, Dictionary<string, IObjectValueRoleDecoratorCreator<TValue>>> myMap = new();
    }
  }

  public record Relation(RelationType Type, [NotNull] string Reference)
  {
    [NotNull]
    public static Relation Is([NotNull] string reference) => new Relation(RelationType.Is, reference);
    [NotNull]
    public static Relation Implements([NotNull] string reference) => new Relation(RelationType.Implements, reference);
  }
}
