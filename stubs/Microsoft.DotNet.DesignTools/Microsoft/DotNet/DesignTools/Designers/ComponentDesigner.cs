// Stands in for the designer SDK's component designer, here the Framework's own.
namespace Microsoft.DotNet.DesignTools.Designers
{
  public class ComponentDesigner : System.ComponentModel.Design.ComponentDesigner
  {
  }
}
