using System.ComponentModel;
using System.Diagnostics;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Converters
{
  /// <summary>
  /// Offers the verbs that the start info's file supports, and takes any other text too.
  /// </summary>
  public class VerbConverter : StringValueConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
      new StandardValuesCollection(context?.Instance is ProcessStartInfo info ? info.Verbs : new string[0]);
  }
}
