namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Writes the values of one message to a data pipe: each value under its property name, or without one as the
    /// value of the property named just before; nested data is written under a property named on its own.
    /// </summary>
    public interface IDataPipeWriter
    {
        void WriteStringArray(string[] values);

        void WriteObjectArray<T>(T[] values);

        /// <summary>The session the message belongs to: it knows the objects that have ids.</summary>
        IDataPipeSession Session { get; }

        void WriteProperty(string propertyName);

        void WriteProperty(string propertyName, int value);

        void WriteProperty(string propertyName, float value);

        void WriteNull(bool isNull = true);

        void WriteProperties(IDataPipeObject dataPipeObject);

        /// <summary>Drops what was written for the current property.</summary>
        void Reset();

        void Write(string propertyName, bool value);
        void Write(string propertyName, int value);
        void Write(string propertyName, int? value);
        void Write(string propertyName, uint value);
        void Write(string propertyName, long value);
        void Write(string propertyName, long? value);
        void Write(string propertyName, ulong value);
        void Write(string propertyName, ulong? value);
        void Write(string propertyName, string value);
        void Write(int value);
        void Write(int? value);
        void Write(uint value);
        void Write(long value);
        void Write(long? value);
        void Write(ulong value);
        void Write(ulong? value);
        void Write(string value);
    }
}
