/*
 * Exposes an integer Priority for components that are ranked against each other.
 */
namespace Mono.Debugging.Autofac
{
    public interface IOrdered
    {
        int Priority { get; }
    }
}
