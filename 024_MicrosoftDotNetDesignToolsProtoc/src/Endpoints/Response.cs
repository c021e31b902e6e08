/*
 * Base for response payloads, built like requests: the reader constructor fills the object through
 * ReadProperties, and WriteProperties puts its fields onto the pipe. Empty is a response with no
 * fields, so reading and writing it do nothing, and its reader constructor never calls
 * ReadProperties.
 */
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Endpoints;

public abstract class Response
{
    protected Response()
    {
    }

    protected Response(IDataPipeReader reader)
    {
        ReadProperties(reader);
    }

    /// <summary>
    /// Empty is a response that contains no data.
    /// </summary>
    public class Empty : Response
    {
        public Empty()
        {
        }

        /// <summary>
        /// The reader is left untouched because an Empty response has nothing on the pipe to
        /// consume.
        /// </summary>
        public Empty(IDataPipeReader reader)
        {
        }

        protected override sealed void ReadProperties(IDataPipeReader reader)
        {
            // Nothing to read.
        }

        protected override sealed void WriteProperties(IDataPipeWriter writer)
        {
            // Nothing to write.
        }
    }

    protected abstract void ReadProperties(IDataPipeReader reader);

    protected abstract void WriteProperties(IDataPipeWriter writer);
}
