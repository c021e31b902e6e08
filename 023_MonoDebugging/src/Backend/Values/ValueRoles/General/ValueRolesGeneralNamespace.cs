// The static value references import this namespace of value roles without taking a type from it.
namespace Mono.Debugging.Backend.Values.ValueRoles.General
{
}
