namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Reads the values of one message from a data pipe.
    /// </summary>
    public interface IDataPipeReader
    {
        string[] ReadStringArray();

        T[] ReadObjectArray<T>();
    }
}
