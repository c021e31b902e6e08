namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// A string view whose object transition yields typed values.
  /// </summary>
  public interface IStringValueRole<TValue> : IStringValueRole, IMutableToObjectValueRole<TValue> where TValue : class {
  }
}
