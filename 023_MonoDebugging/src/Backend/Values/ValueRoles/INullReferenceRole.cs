namespace Mono.Debugging.Backend.Values.ValueRoles
{
  /// <summary>
  /// Role of a null reference: it has a static type and no members.
  /// </summary>
  public interface INullReferenceRole : IValueRole
  {
  }
}
