using System;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    /// <summary>
    /// Writes and reads the values of one type on a data pipe; Name is the key the other end finds it by.
    /// </summary>
    public interface IValueSerializer
    {
        string Name { get; }

        Type Type { get; }

        object? Deserialize(IDataPipeReader reader);

        void Serialize(object? value, IDataPipeWriter writer);
    }
}
