/*
 * Contract for running a custom action that is identified only by its name.
 */
namespace JetBrains.AvaloniaExternal.Host.Actions {
    public interface ICustomActionExecutor {
        void Execute(string name);
    }
}
