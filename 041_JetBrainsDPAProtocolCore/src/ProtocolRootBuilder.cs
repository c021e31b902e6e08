/*
 * Builds the backend and frontend model roots and their serializers for an Rd protocol. Backend
 * serializers come from a reflection facade. DPA types are registered into that facade before the
 * backend root is reflection-initialised. The frontend gets a separate new serializer set.
 */
using System;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model;
using JetBrains.AvaloniaExternal.Core.Startup;

namespace JetBrains.DPA.Protocol.Core
{
  public class ProtocolRootBuilder : IRootProvider<DpaBackendModel, DpaRiderModel>
  {
    public ISerializers BackendSerializers { get; }
    public DpaBackendModel BackendRoot { get; }
    public DpaRiderModel FrontendRoot { get; }
    public ISerializers FrontendSerializers { get; } = new Serializers();

    public ProtocolRootBuilder()
    {
      var serializersFacade = new ReflectionSerializersFacade();
      BackendSerializers = serializersFacade.Serializers;
      // Registration happens before ReflectionInit, so these types are already in the catalog when
      // the root is initialised.
      DpaProtocolSerializers.RegisterTypes(serializersFacade.TypesCatalog);

      serializersFacade.Serializers.GetOrRegisterSerializerPair(typeof(DpaProtocolSolution), false);
      serializersFacade.Serializers.GetOrRegisterSerializerPair(typeof(DpaProtocolStatistics), false);
      serializersFacade.Serializers.GetOrRegisterSerializerPair(typeof(DpaProtocolProcessingScope), false);

      BackendRoot = new DpaBackendModel();
      serializersFacade.Activator.ReflectionInit(BackendRoot);
      // Set after ReflectionInit, these stop the solution and statistics properties from holding
      // null.
      BackendRoot.DpaSolution.ValueCanBeNull = false;
      BackendRoot.Statistics.ValueCanBeNull = false;
      FrontendRoot = new DpaRiderModel();
    }
  }
}
