/*
 * Marks a class as a System.Composition export under the IValueSerializer contract, in the same
 * way as the attribute-serializer export.
 */
using System;
using System.Composition;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportValueSerializerAttribute : ExportAttribute
    {
        public ExportValueSerializerAttribute() :
            base(typeof(IValueSerializer))
        {
        }
    }
}
