namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public static class IPrimitiveValueRoleEx
  {
    /// <summary>
    /// The primitive as T, or null when it holds a value of another type; numbers are not converted.
    /// </summary>
    public static T? GetPrimitiveSafe<T>(this IPrimitiveValueRole role) where T : unmanaged
    {
      return role.GetPrimitive() is T value ? value : null;
    }
  }
}
