// Stands in for the designer SDK's designer action UI service: hands the SDK's callers the Framework's service of the surface, where there is one.
namespace Microsoft.DotNet.DesignTools.Designers.Actions
{
  public class DesignerActionUIService
  {
    public DesignerActionUIService(System.ComponentModel.Design.DesignerActionUIService? inner)
    {
      Inner = inner;
    }

    public System.ComponentModel.Design.DesignerActionUIService? Inner { get; }
  }
}
