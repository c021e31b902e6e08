using System;
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

/// <summary>
/// An endpoint represents a request (a message asking for the state of something or an action to be carried out)
/// that expects a single response to exactly correspond to that request.
/// </summary>
/// <typeparam name="TRequest">The type of the request data exchanged with the endpoint.</typeparam>
/// <typeparam name="TResponse">The type of the response data exchanged with the endpoint.</typeparam>
public abstract partial class Endpoint<TRequest, TResponse> : IEndpoint
    where TRequest : Request
   where TResponse : Response
{
   /// <summary>
   /// Gets the unique name identifying the endpoint required to be consistent between the sender and recipient.
   /// </summary>
   public abstract string Name { get; }

    System.Type IEndpoint.RequestType => typeof(TRequest);

    System.Type IEndpoint.ResponseType => typeof(TResponse);

    Request IEndpoint.ReadRequest(IDataPipeReader reader)
    {
        return CreateRequest(reader);
    }

    Response IEndpoint.ReadResponse(IDataPipeReader reader)
    {
        return CreateResponse(reader);
    }

    void IEndpoint.WriteRequest(IDataPipeWriter writer, Request request)
    {
        // WriteProperties is protected on Request, so it is invoked by reflection and dispatches
        // to the override. Exceptions come wrapped in TargetInvocationException.
        typeof(Request).GetMethod("WriteProperties", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(request, new object[] { writer });
    }

    void IEndpoint.WriteResponse(IDataPipeWriter writer, Response response)
    {
        typeof(Response).GetMethod("WriteProperties", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(response, new object[] { writer });
    }

    protected abstract TRequest CreateRequest(IDataPipeReader reader);

    protected abstract TResponse CreateResponse(IDataPipeReader reader);

    public Sender GetSender(IRequestSender requestSender)
    {
        return new Sender(this, requestSender);
    }

    public readonly partial struct Sender
    {
        public TResponse SendRequest(TRequest request)
        {
            // The reply is cast to TResponse, so a response of another type throws
            // InvalidCastException.
            return (TResponse)sender.SendRequest(sender.Handler, endpoint, request);
        }
    }
}
