/*
 * Finds attribute serializers, endpoints, notifications and value serializers by name, by type or
 * by generic type in the sequences that the Get calls return. Each Get method takes the first
 * match in the order those sequences yield and throws InvalidOperationException from First when
 * nothing matches. Each TryGet method returns false with a null out value instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization;
using Microsoft.DotNet.DesignTools.Protocol.Endpoints;
using Microsoft.DotNet.DesignTools.Protocol.Notifications;

namespace Microsoft.DotNet.DesignTools.Protocol
{
	public partial class ProtocolDefinition
	{
		public IAttributeSerializer GetAttributeSerializer(string name)
		{
			return AttributeSerializers.Get().Where(p => p.Name == name).First();
		}

		public bool TryGetAttributeSerializer(string name, [NotNullWhen(true)] out IAttributeSerializer? attributeSerializer)
		{
			// The assignment runs before the null test, so the out value is null exactly when
			// false is returned.
			return (attributeSerializer = AttributeSerializers.Get().FirstOrDefault(p => p.Name == name)) is not null;
		}

		public IAttributeSerializer GetAttributeSerializer(Type type)
		{
			return AttributeSerializers.Get().Where(p => p.Type == type).First();
		}

		public bool TryGetAttributeSerializer(Type type, [NotNullWhen(true)] out IAttributeSerializer? attributeSerializer)
		{
			return (attributeSerializer = AttributeSerializers.Get().FirstOrDefault(p => p.Type == type)) is not null;
		}

		public IEndpoint GetEndpoint(string name)
		{
			return Endpoints.Get().Where(p => p.Name == name).First();
		}

		public IEndpoint GetEndpoint(Type requestOrResponseType)
		{
			// Matches on either the request or the response type; when two endpoints share a type,
			// the first one yielded wins.
			return Endpoints.Get().Where(p => p.RequestType == requestOrResponseType || p.ResponseType == requestOrResponseType).First();
		}

		public TEndpoint GetEndpoint<TEndpoint>() where TEndpoint : IEndpoint
		{
			// The is test also accepts endpoints derived from TEndpoint, so a base type returns
			// the first derived endpoint found.
			return (TEndpoint)Endpoints.Get().Where(p => p is TEndpoint).First();
		}

		public INotification GetNotification(string name)
		{
			return Notifications.Get().Where(p => p.Name == name).First();
		}

		public INotification GetNotification(Type notificationDataType)
		{
			// Exact type equality: a notification registered for a base data type is not found by
			// passing a derived type.
			return Notifications.Get().Where(p => p.NotificationDataType == notificationDataType).First();
		}

		public TNotification GetNotification<TNotification>() where TNotification : INotification
		{
			return (TNotification)Notifications.Get().Where(p => p is TNotification).First();
		}

		public IValueSerializer GetValueSerializer(string name)
		{
			return ValueSerializers.Get().Where(p => p.Name == name).First();
		}

		public bool TryGetValueSerializer(string name, [NotNullWhen(true)] out IValueSerializer? valueSerializer)
		{
			return (valueSerializer = ValueSerializers.Get().FirstOrDefault(p => p.Name == name)) is not null;
		}

		public IValueSerializer GetValueSerializer(Type type)
		{
			return ValueSerializers.Get().Where(p => p.Type == type).First();
		}

		public bool TryGetValueSerializer(Type type, [NotNullWhen(true)] out IValueSerializer? valueSerializer)
		{
			return (valueSerializer = ValueSerializers.Get().FirstOrDefault(p => p.Type == type)) is not null;
		}
	}
}
