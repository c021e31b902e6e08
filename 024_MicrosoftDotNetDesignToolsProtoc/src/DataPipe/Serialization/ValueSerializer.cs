/*
 * Base class for value serializers identified by the full name of T. The object-typed
 * IValueSerializer calls cast the value to T and forward it to typed abstract methods. Deserialize
 * results are returned as object.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    public abstract class ValueSerializer<T> : IValueSerializer
    {
        public string Name => Type.FullName;

        public Type Type => typeof(T);

        object? IValueSerializer.Deserialize(IDataPipeReader reader)
        {
            return Deserialize(reader);
        }

        void IValueSerializer.Serialize(object? value, IDataPipeWriter writer)
        {
            Serialize((T?)value, writer);
        }

        protected abstract T Deserialize(IDataPipeReader reader);

        protected abstract void Serialize(T? value, IDataPipeWriter writer);
    }
}
