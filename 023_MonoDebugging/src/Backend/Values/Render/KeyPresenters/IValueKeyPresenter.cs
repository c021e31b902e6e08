/*
 * Key presenter ordered by Priority and chosen by IsApplicable on a value reference and options.
 * It renders that reference's key under a cancellation token.
 */
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.Render.KeyPresenters
{
    public interface IValueKeyPresenter<TValue> : IOrdered, IApplicable<IValueReference<TValue>, IPresentationOptions>
    {
        IValueKeyPresentation PresentKey(IValueReference<TValue> valueReference, IPresentationOptions options, CancellationToken token);
    }
}
