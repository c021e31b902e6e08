/*
 * Marks a component that exposes a parameterless Initialize step.
 */
namespace Mono.Debugging.Autofac
{
    public interface IInitializable
    {
        void Initialize();
    }
}
