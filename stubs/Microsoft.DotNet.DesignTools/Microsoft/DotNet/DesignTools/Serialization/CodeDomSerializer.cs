// Stands in for the designer SDK's default CodeDom serializer, here the Framework's own.
namespace Microsoft.DotNet.DesignTools.Serialization
{
  public class CodeDomSerializer : System.ComponentModel.Design.Serialization.CodeDomSerializer
  {
  }
}
