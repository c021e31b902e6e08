namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Helpers shared by the pipe's readers and writers.
    /// </summary>
    public static class DataPipeUtilities
    {
        /// <summary>The type name an object that reads and writes its own properties is nested under: its full type name.</summary>
        public static string GetDataPipeTypeName<T>() where T : IDataPipeObject => typeof(T).FullName;
    }
}
