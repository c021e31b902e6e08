/*
 * Role for enum values, returning the value boxed as a ValueType.
 */
using System;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  public interface IEnumValueRole : IValueRole {
    ValueType GetValue();
  }
}
