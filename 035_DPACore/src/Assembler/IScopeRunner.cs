/*
 * Runs a scope, registers actions for its run, and wraps signals and properties into main-thread
 * counterparts that carry the same value type.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;

namespace DPA.Core.Assembler
{
    public interface IScopeRunner
    {
        void Run();

        JetBrains.Collections.Viewable.ISignal<T> GetMainThreadSignal<T>(JetBrains.Collections.Viewable.ISignal<T> sourceSignal);

        IViewableProperty<T> GetMainThreadProperty<T>(IViewableProperty<T> sourceProperty);

        /// <summary>
        /// This overload builds its property from the bind factory under the given name, and uses
        /// defaultValue, which itself defaults to default(T).
        /// </summary>
        IProperty<T> GetMainThreadProperty<T>(string name, Func<IProperty<T>> bind, T defaultValue = default(T));


        void OnRun(Action action);
    }
}
