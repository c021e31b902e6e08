using System;
using System.Collections.Generic;
using Microsoft.DotNet.DesignTools.Protocol.Values;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Turns the objects, attributes and values a message carries into what the pipe writes, and keeps the issues met
    /// on the way.
    /// </summary>
    public sealed class DataPipeManager
    {
        public static DataPipeManager Instance { get; } = new DataPipeManager();

        private readonly List<string> myIssues = new List<string>();

        /// <summary>The issues reported so far, each with its code and the type of the value.</summary>
        public IReadOnlyList<string> SerializationIssues
        {
            get { lock (myIssues) return myIssues.ToArray(); }
        }

        public void ReportSerializationIssue(object? value, string message, int code, Exception? exception, string? details)
        {
            lock (myIssues)
                myIssues.Add($"{code}: {message} ({value?.GetType().FullName ?? "null"}){(details == null ? "" : ": " + details)}{(exception == null ? "" : ": " + exception.Message)}");
        }

        /// <summary>The object as a value the pipe writes whole; it comes back as the same instance where the pipe stays in one process.</summary>
        public Value SerializeObject(IDataPipeSession session, ObjectId objectId, object? value) => new ObjectValue(value);

        public Value SerializeAttribute(IDataPipeSession session, Attribute? value) => new ObjectValue(value);

        /// <summary>Writes a value: a null flag, then the object it stands for.</summary>
        public void Serialize(IDataPipeSession session, ObjectId objectId, Value? value, IDataPipeWriter writer)
        {
            writer.WriteNull(value == null);
            if (value != null) writer.WriteObjectArray(new[] { value });
        }

        private sealed class ObjectValue : Value
        {
            public ObjectValue(object? value) => RawValue = value;
        }
    }
}
