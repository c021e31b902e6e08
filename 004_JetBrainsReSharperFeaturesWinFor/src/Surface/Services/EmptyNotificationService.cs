/*
 * Notification service that discards everything it is given: each named, object and generic send
 * method returns without doing anything. It is registered so that code asking for
 * INotificationService gets an instance.
 */
using System;
using Microsoft.DotNet.DesignTools.Protocol.Notifications;
using Microsoft.DotNet.DesignTools.Services;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  internal class EmptyNotificationService : INotificationService
  {
    private readonly IServiceProvider myServiceProvider;

    public EmptyNotificationService(IServiceProvider serviceProvider)
    {
      myServiceProvider = serviceProvider;
    }

    public void SendGlobalNotification(string name, NotificationData data)
    {
    }

    public void SendNotification(string name, NotificationData data)
    {
    }

    public void SendObjectNotification(string name, object obj, NotificationData data)
    {
    }

    public void SendGlobalNotification<TData>(TData data) where TData : NotificationData
    {
    }

    public void SendNotification<TData>(TData data) where TData : NotificationData
    {
    }

    public void SendObjectNotification<TData>(object obj, TData data) where TData : NotificationData
    {
    }
  }
}
