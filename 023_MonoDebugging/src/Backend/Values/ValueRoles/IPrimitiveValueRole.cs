namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <remarks>
  /// Both value types and boxed value types can support this interface (determined by <see cref="IsBoxed"/>).
  /// In case of boxed value object can be cast to <see cref="IObjectValueRole"/>.
  /// </remarks>
  public interface IPrimitiveValueRole : IMutableToObjectValueRole {
    /// <summary>
    /// True when object is boxed value type an can be cast to generic <see cref="object"/>. 
    /// </summary>
    bool IsBoxed {get;}
    
    /// <summary>
    /// Returns the primitive boxed as object; boxed roles may also be viewed as object roles.
    /// </summary>
    object GetPrimitive();
  }
}
