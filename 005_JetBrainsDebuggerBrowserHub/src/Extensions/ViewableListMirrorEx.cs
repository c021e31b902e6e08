using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Debugger.BrowserHub.Extensions;

public static class ViewableListMirrorEx
{
    /// <summary>Keeps the target list equal to the source's items mapped, index by index, while the lifetime lives.</summary>
    public static void MirrorTo<T, TTarget>(this IViewableList<T> source, Lifetime lifetime, IList<TTarget> target, Func<T, TTarget> map) =>
        source.Advise(lifetime, change =>
        {
            switch (change.Kind)
            {
                case AddUpdateRemove.Add: target.Insert(change.Index, map(change.NewValue)); break;
                case AddUpdateRemove.Update: target[change.Index] = map(change.NewValue); break;
                case AddUpdateRemove.Remove: target.RemoveAt(change.Index); break;
            }
        });
}
