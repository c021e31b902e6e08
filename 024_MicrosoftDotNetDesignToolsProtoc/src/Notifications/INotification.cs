using System;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Notifications;

/// <summary>
/// A one-way message as the protocol sees it: its name, its data type and how the data travels on a data pipe.
/// </summary>
public interface INotification
{
    string Name { get; }

    Type NotificationDataType { get; }

    NotificationData ReadNotificationData(IDataPipeReader reader);

    void WriteNotificationData(IDataPipeWriter writer, NotificationData notificationData);
}
