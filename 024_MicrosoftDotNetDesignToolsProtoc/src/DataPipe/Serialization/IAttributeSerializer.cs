using System;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    /// <summary>
    /// Writes and reads the properties of one attribute type on a data pipe; Name is the key the other end finds it by.
    /// </summary>
    public interface IAttributeSerializer
    {
        string Name { get; }

        Type Type { get; }

        Attribute ReadFromProperties(IDataPipeReader reader);

        void WriteProperties(IDataPipeWriter writer, Attribute attribute);
    }
}
