// Stands in for the IDE's root protocol model: extensions register its serializers once before their own.
namespace JetBrains.Rider.Model
{
  public static class IdeRoot
  {
    /// <summary>The root model sends no polymorphic types of its own that these parts receive, so there is nothing to add.</summary>
    public static void RegisterDeclaredTypesSerializers(JetBrains.Rd.ISerializers serializers)
    {
    }
  }
}
