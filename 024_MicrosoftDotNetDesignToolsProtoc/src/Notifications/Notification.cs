using System;
using System.Reflection;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;

namespace Microsoft.DotNet.DesignTools.Protocol.Notifications;

/// <summary>
/// A notification represents a one-way interaction in which a notification is sent to one or more clients but no
/// reply is expected.
/// </summary>
public abstract class Notification<TData> : INotification where TData : NotificationData
{
	/// <summary>
	/// Gets the unique name identifying the notification required to be consistent between the sender and recipient.
	/// </summary>
	public abstract string Name { get; }

	Type INotification.NotificationDataType => typeof(TData);

	protected abstract TData CreateNotificationData(IDataPipeReader reader);

    NotificationData INotification.ReadNotificationData(IDataPipeReader reader)
    {
        return CreateNotificationData(reader);
    }

    void INotification.WriteNotificationData(IDataPipeWriter writer, NotificationData notificationData)
    {
        // WriteProperties is protected on another class, so it is reached by reflection. The call
        // still dispatches to the override, and its exceptions arrive wrapped in
        // TargetInvocationException.
        typeof(NotificationData).GetMethod("WriteProperties", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(notificationData, new object[] { writer });
    }
}
