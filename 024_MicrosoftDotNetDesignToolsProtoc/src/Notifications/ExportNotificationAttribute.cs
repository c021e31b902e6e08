/*
 * Marks a notification class for composition export, with its metadata gathered through
 * MetadataAttribute.
 */
using System;
using System.Composition;

namespace Microsoft.DotNet.DesignTools.Protocol.Notifications;

[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class)]
public class ExportNotificationAttribute : ExportAttribute
{
    public ExportNotificationAttribute()
    {
    }
}
