/*
 * Base for request payloads: the reader constructor fills the object through ReadProperties, and
 * WriteProperties puts its fields onto the pipe.
 */
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

public abstract class Request
{
    protected Request()
    {
    }

    protected Request(IDataPipeReader reader)
    {
        ReadProperties(reader);
    }

    protected abstract void ReadProperties(IDataPipeReader reader);

    protected abstract void WriteProperties(IDataPipeWriter writer);
}
