using System;
using System.Collections.Generic;
using System.Composition;
using System.Composition.Hosting;
using System.Linq;
using System.Reflection;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe.Serialization;
using Microsoft.DotNet.DesignTools.Protocol.Endpoints;
using Microsoft.DotNet.DesignTools.Protocol.Notifications;

namespace Microsoft.DotNet.DesignTools.Protocol
{
	/// <summary>
	/// The endpoints, notifications and serializers that the given assemblies export, found through composition
	/// on first use.
	/// </summary>
	public partial class ProtocolDefinition
	{
		public ProtocolDefinition(params Assembly[] assemblies)
		{
			var container = new Lazy<CompositionHost>(() => new ContainerConfiguration().WithAssemblies(assemblies).CreateContainer());
			Endpoints = new Exports<IEndpoint, ExportEndpointAttribute>(container, assemblies);
			Notifications = new Exports<INotification, ExportNotificationAttribute>(container, assemblies);
			ValueSerializers = new Exports<IValueSerializer, ExportValueSerializerAttribute>(container, assemblies);
			AttributeSerializers = new Exports<IAttributeSerializer, ExportAttributeSerializerAttribute>(container, assemblies);
		}

		public Exports<IEndpoint, ExportEndpointAttribute> Endpoints { get; }

		public Exports<INotification, ExportNotificationAttribute> Notifications { get; }

		public Exports<IValueSerializer, ExportValueSerializerAttribute> ValueSerializers { get; }

		public Exports<IAttributeSerializer, ExportAttributeSerializerAttribute> AttributeSerializers { get; }

		/// <summary>
		/// The exports of one kind: classes marked with TExport, each taken from the container under the contract
		/// its attribute names (its own type when it names none).
		/// </summary>
		public class Exports<T, TExport> where TExport : ExportAttribute
		{
			private readonly Lazy<T[]> myExports;

			public Exports(Lazy<CompositionHost> container, Assembly[] assemblies)
			{
				myExports = new Lazy<T[]>(() => assemblies.SelectMany(a => a.GetTypes())
					.Where(t => !t.IsAbstract && t.GetCustomAttribute<TExport>() != null)
					.Select(t => (T)container.Value.GetExport(t.GetCustomAttribute<TExport>()!.ContractType ?? t)).ToArray());
			}

			public IEnumerable<T> Get() => myExports.Value;
		}
	}
}
