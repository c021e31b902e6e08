using Microsoft.DotNet.DesignTools.Protocol.Values;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Reads the values of one message from a data pipe. A value is read by its property name (or, without one, the
    /// next value); the OrDefault forms give the fallback, or null, where the property is not there.
    /// </summary>
    public interface IDataPipeReader
    {
        string[] ReadStringArray();

        T[] ReadObjectArray<T>();

        int ReadInt32(string propertyName = null);

        int? ReadInt32OrDefault(string propertyName, int? defaultValue = null);

        ulong ReadUInt64(string propertyName = null);

        ulong? ReadUInt64OrDefault(string propertyName, ulong? defaultValue = null);

        float? ReadSingleOrDefault(string propertyName, float? defaultValue = null);

        bool ReadBooleanOrDefault(string propertyName, bool defaultValue);

        string ReadString(string propertyName = null);

        /// <summary>A reader of the nested data written under the property for a value of the given type.</summary>
        IDataPipeReader ReadNestedData(string typeName, string propertyName = null);

        IDataPipeReader ReadNestedDataOrNull(string typeName, string propertyName);

        IDataPipeReader[] ReadNestedDataArray(string typeName, string propertyName = null);

        IDataPipeReader[] ReadNestedDataArrayOrNull(string typeName, string propertyName);

        /// <summary>An object written whole (see DataPipeManager.SerializeObject).</summary>
        Value ReadDataPipeObject(string propertyName = null);

        Value ReadDataPipeObjectOrNull(string propertyName);

        /// <summary>A new T that reads its properties from this reader.</summary>
        T ToDataPipeObject<T>() where T : class, IDataPipeObject, new();
    }
}
