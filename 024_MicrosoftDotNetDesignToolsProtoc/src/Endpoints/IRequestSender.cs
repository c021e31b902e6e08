namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

/// <summary>
/// Carries a request to the other end for the given handler and returns its response.
/// </summary>
public interface IRequestSender
{
    object? Handler { get; }

    Response SendRequest(object? handler, IEndpoint endpoint, Request request);
}
