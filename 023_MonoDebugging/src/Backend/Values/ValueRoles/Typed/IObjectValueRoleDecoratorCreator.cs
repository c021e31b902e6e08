/*
 * Creates decorators over object roles. A creator lists the relations it handles and wraps a given
 * role, or returns null; RelationType names the Is and Implements kinds.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed {
  public interface IObjectValueRoleDecoratorCreator<TValue> where TValue : class
  {
    [NotNull]
    IEnumerable<Relation> GetRelations();
    
    [CanBeNull]
    IObjectValueRole<TValue> Create([NotNull] IObjectValueRole<TValue> objectValueRole);
  }

  public enum RelationType {
    Is,
    Implements
  }
}
