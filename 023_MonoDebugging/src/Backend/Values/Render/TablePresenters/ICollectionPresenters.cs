/*
 * Hidden service that decides whether a value entity can be shown as a table and builds the table
 * presentation, which may be null. The token defaults to CancellationToken.None.
 */
using System.Threading;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

[HiddenService]
public interface ICollectionPresenters
{
    bool CanBeShownAsTable(IValueEntity valueEntity, IPresentationOptions options);

    [CanBeNull]
    ITablePresentation GetTablePresentation(IValueEntity value, IPresentationOptions options,
        IStackFrame stackFrame, CancellationToken token = default);
}
