using System;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

/// <summary>
/// An endpoint as the protocol sees it: its name, its request and response types, and how both travel on a data pipe.
/// </summary>
public interface IEndpoint
{
    string Name { get; }

    Type RequestType { get; }

    Type ResponseType { get; }

    Request ReadRequest(IDataPipeReader reader);

    Response ReadResponse(IDataPipeReader reader);

    void WriteRequest(IDataPipeWriter writer, Request request);

    void WriteResponse(IDataPipeWriter writer, Response response);
}
