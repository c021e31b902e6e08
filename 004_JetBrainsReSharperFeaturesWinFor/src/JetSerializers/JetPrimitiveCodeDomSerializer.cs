using System.CodeDom;
using System.ComponentModel.Design.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.JetSerializers
{
  /// <summary>
  /// Writes strings, numbers, chars and booleans (and null) as literals.
  /// </summary>
  public class JetPrimitiveCodeDomSerializer : Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer
  {
    public static readonly JetPrimitiveCodeDomSerializer Default = new();

    public override object Serialize(IDesignerSerializationManager manager, object value) => new CodePrimitiveExpression(value);
  }
}
