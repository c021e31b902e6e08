namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Writes the values of one message to a data pipe.
    /// </summary>
    public interface IDataPipeWriter
    {
        void WriteStringArray(string[] values);

        void WriteObjectArray<T>(T[] values);
    }
}
