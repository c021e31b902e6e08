// Stands in for the protocol framework's reflection facade: one set of reflection serializers with the catalog, activator and proxy generator that share it.
namespace JetBrains.Rd.Reflection
{
  public class ReflectionSerializersFacade
  {
    public ReflectionSerializersFacade()
    {
      Serializers = new ReflectionSerializers();
      TypesCatalog = new SimpleTypesCatalog(Serializers);
      Activator = new ReflectionRdActivator(Serializers);
      ProxyGenerator = new ProxyGenerator();
    }

    public ReflectionSerializers Serializers { get; }

    public ITypesCatalog TypesCatalog { get; }

    public ReflectionRdActivator Activator { get; }

    public ProxyGenerator ProxyGenerator { get; }
  }
}
