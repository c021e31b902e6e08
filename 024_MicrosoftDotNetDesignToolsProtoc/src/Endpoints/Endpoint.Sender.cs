/*
 * Pairs an endpoint with the request sender that carries its requests. The readonly struct only
 * stores both, fixed at construction.
 */
namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

public abstract partial class Endpoint<TRequest, TResponse>
{
    public readonly partial struct Sender
    {
        private readonly Endpoint<TRequest, TResponse> endpoint;
        private readonly IRequestSender sender;

        public Sender(Endpoint<TRequest, TResponse> endpoint, IRequestSender sender)
        {
            this.endpoint = endpoint;
            this.sender = sender;
        }
    }
}
