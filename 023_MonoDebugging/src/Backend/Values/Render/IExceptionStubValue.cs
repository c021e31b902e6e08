/*
 * Value entity that stands in for an exception and exposes the exception's type name.
 */
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Backend.Values.Render
{
    public interface IExceptionStubValue : IValue, IValueEntity
    {
        string ExceptionTypeName { get; }
    }
}
