/*
 * Labelled value reference backed by a handle that may be strong, carrying a role factory and an
 * explicit DisposeHandle call for that handle.
 */
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;

namespace Mono.Debugging.Backend.ObjectId
{
    public interface IUserVariableReference<TValue> : IValueReference<TValue> where TValue : class
    {
        IValueRoleFactory<TValue> RoleFactory { get; }

        string Label { get; }

        bool IsStrongHandle { get; }

        void DisposeHandle();
    }
}
