/*
 * Base class for attribute serializers. The untyped IAttributeSerializer calls are forwarded to
 * typed abstract methods for T, and Name is the full name of T. WriteProperties casts to T, so
 * passing an attribute of another type throws InvalidCastException.
 */
using System;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    public abstract class AttributeSerializer<T> : IAttributeSerializer
        where T : Attribute
    {
        public string Name => Type.FullName;

        public Type Type => typeof(T);

        Attribute IAttributeSerializer.ReadFromProperties(IDataPipeReader reader)
        {
            return ReadFromProperties(reader);
        }

        void IAttributeSerializer.WriteProperties(IDataPipeWriter writer, Attribute attribute)
        {
            WriteProperties(writer, (T)attribute);
        }

        protected abstract T ReadFromProperties(IDataPipeReader reader);

        protected abstract void WriteProperties(IDataPipeWriter writer, T attribute);
    }
}
