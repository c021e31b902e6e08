namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// A primitive view whose object transition yields typed values.
  /// </summary>
  public interface IPrimitiveValueRole<TValue> : IPrimitiveValueRole, IMutableToObjectValueRole<TValue> where TValue : class {
  }
}
