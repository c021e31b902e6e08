/*
 * Marks a class as a System.Composition export under the IAttributeSerializer contract. As a
 * metadata attribute, its public properties become export metadata.
 */
using System;
using System.Composition;

namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportAttributeSerializerAttribute : ExportAttribute
    {
        public ExportAttributeSerializerAttribute() :
            base(typeof(IAttributeSerializer))
        {
        }
    }
}
