namespace JetBrains.ReSharper.Features.WinForms.Designer.JetSerializers
{
  /// <summary>
  /// Serializes a component as the framework's CodeDom serializer does: its creation, its name and its properties.
  /// </summary>
  public class JetComponentCodeDomSerializer : Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer
  {
    public static readonly JetComponentCodeDomSerializer Default = new();
  }
}
