/*
 * A value role for void values that carries only the reified type it was built with.
 */
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public class VoidValueRole : IValueRole
  {
    public VoidValueRole(IReifiedType reifiedType)
    {
      ReifiedType = reifiedType;
    }

    public IReifiedType ReifiedType { get; }
  }
}
