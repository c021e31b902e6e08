using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// Base interface for roles that offer visual representation of lazy-constructed.
  /// Objects (like custom serializers in Visual Studio).
  /// Can return <see cref="IObjectValueRole"/> view for this value.
  /// </summary>
  public interface IMutableToObjectValueRole : IValueRole {
    /// <summary>
    /// Never null, so every such role can always be viewed as an object.
    /// </summary>
    [NotNull]
    IObjectValueRole ToObject();
  }
  
  /// <summary>
  /// Typed variant; the new ToObject hides the untyped one and returns a typed role.
  /// </summary>
  public interface IMutableToObjectValueRole<TValue> : IMutableToObjectValueRole, IValueRole<TValue> where TValue : class {
    [NotNull]
    new IObjectValueRole<TValue> ToObject();
  }
}
