using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using System.Linq;

namespace JetBrains.ReSharper.Features.WinForms.Designer.JetSerializers
{
  /// <summary>
  /// Writes an enum value as its named members (Type.A | Type.B for flags), or as a cast number when no names make it.
  /// </summary>
  public class JetEnumCodeDomSerializer : Microsoft.DotNet.DesignTools.Serialization.CodeDomSerializer
  {
    public static readonly JetEnumCodeDomSerializer Default = new();

    public override object Serialize(IDesignerSerializationManager manager, object value)
    {
      var type = value.GetType();
      var typeReference = new CodeTypeReferenceExpression(type);
      var names = value.ToString().Split(new[] { ", " }, StringSplitOptions.None);
      if (names.Any(n => !Enum.IsDefined(type, n)))
        return new CodeCastExpression(type, new CodePrimitiveExpression(Convert.ChangeType(value, Enum.GetUnderlyingType(type))));
      return names.Select(n => (CodeExpression)new CodeFieldReferenceExpression(typeReference, n))
        .Aggregate((left, right) => new CodeBinaryOperatorExpression(left, CodeBinaryOperatorType.BitwiseOr, right));
    }
  }
}
